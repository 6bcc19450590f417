/*
 * Builds an arithmetic expression tree from one text argument and evaluates it whenever the
 * behavior runs. ArgumentsInjection hands the Func argument to Parse. Parse reads tag and payload
 * pairs into operand accessors and operators. It then keeps merging the highest-priority operator
 * with its two neighbouring operands into a Calculation node until one root remains in value.
 * Processing evaluates that root, so Parse must have run before the first Processing call.
 */
using Core.Command.Communication;
using Core.Data;
using Core.Data.Value;
using Core.Data.Value.Accessor;
using Core.Data.Value.Operator;
using Core.DependencyInjection;
using Core.Process;
using Core.Utility;
using System.Collections.Generic;

namespace Game.Battle.Effect.Action
{
    public class Calculator : Behavior
    {
        /// <summary>
        /// Root accessor of the parsed expression; it stays null until Parse assigns it.
        /// </summary>
        private IAccessor value;

        public Calculator()
        {
        }

        /// <summary>
        /// Evaluates the expression on each call and always returns Running, so the caller moves
        /// straight on to the next step.
        /// </summary>
        protected override internal ProcessResult Processing(ProcessingParam param)
        {
            var temp = this.value.Value();

            return ProcessResult.Running;
        }

        public override void ArgumentsInjection(Arguments args)
        {
            // With null args or no Func entry nothing is parsed and value stays null.
            if (args != null)
            {
                var func = args.GetValue("Func");
                if(func != null)
                {
                    Parse(func.ValueToString());
                }
            }
        }

        public override void InstanceInjection(string name, System.Object instance)
        {
        }

        //'R'/ObjectTypeと記述するとReferenceとして認識される
        //'C'/Type/Valueと記述するとConstantとして認識される
        //'OC'/ObjectTypeで初めて所定のデータのカウントを行う
        //'O'/Type/Operatorで初めて演算処理を行う
        public void Parse(string func)
        {
            // Tags and payloads are separated by single quotes. For example, R'A'O,1'*'C'2 splits
            // into R, A, O,1, *, C, 2, so every recognised tag is followed by its payload.
            string[] param = func.Split('\'');
            List<IAccessor> acc = new List<IAccessor>(); //最終的にそれぞれの演算結果を保持するもの
            // Operators in written order; operator k joins acc[k] and acc[k+1], which the folding
            // loop below relies on.
            List<ICalculator> opec = new List<ICalculator>();

            // A recognised tag consumes two entries. Anything else, such as the empty entry a
            // leading quote produces, is skipped one entry at a time.
            for (int i = 0; i < param.Length;)
            {
                if(param[i].StartsWith("R"))
                {
                    Reference temp = new Reference(param[i + 1]);
                    acc.Add(temp);
                    i += 2;
                    continue;
                }
                if (param[i].StartsWith("C"))
                {
                    // A bare C gives an int constant; a tag of C,float gives type float.
                    string type = "int";
                    if(param[i].Length > 1)
                    {
                        var temptype = param[i].Split(',');
                        type = temptype[1];
                    }
                    Constant temp = new Constant(type, param[i + 1]);
                    acc.Add(temp);
                    i += 2;
                    continue;
                }
                // OC must be tested before O, because it also starts with O and would otherwise be
                // read as an operator.
                if(param[i].StartsWith("OC"))
                {
                    ObjectCount temp = new ObjectCount(param[i + 1]);
                    acc.Add(temp);
                    i += 2;
                    continue;
                }
                if(param[i].StartsWith("O"))
                {
                    // A bare O has priority 0, while O,2 gives priority 2. Assign is built without
                    // a priority argument.
                    int priority = 0;
                    if (param[i].Length > 1)
                    {
                        var temptype = param[i].Split(',');
                        priority = int.Parse(temptype[1]);
                    }
                    switch (param[i + 1])
                    {
                        case "+":
                            opec.Add(new Core.Data.Value.Operator.Add(priority));
                            break;

                        case "-":
                            opec.Add(new Core.Data.Value.Operator.Sub(priority));
                            break;

                        case "*":
                            opec.Add(new Core.Data.Value.Operator.Mul(priority));
                            break;

                        case "/":
                            opec.Add(new Core.Data.Value.Operator.Div(priority));
                            break;

                        case "=":
                            opec.Add(new Core.Data.Value.Operator.Assign());
                            break;
                    }
                    i += 2;
                    continue;
                }
                ++i;
            }
            //acc.Count - 1 = opec.Count になるはずや

            while(opec.Count > 0)
            {
                //高い優先度の演算を処理
                var index = 0;
                var priority = -1;
                // Picks the highest priority, and the strict comparison keeps the leftmost
                // operator on ties. For a+b*c with + at 0 and * at 1, b*c is merged first, leaving
                // a and that node joined by +.
                for(int i = 0; i < opec.Count; i++)
                {
                    var temppri = opec[i].Priority();
                    if(priority < temppri)
                    {
                        priority = temppri;
                        index = i;
                    }
                }

                // The two operands are replaced by one node at the same index, which keeps
                // operator k between acc[k] and acc[k+1].
                Calculation temp = new Calculation(acc[index], acc[index + 1], opec[index]);

                opec.RemoveAt(index);
                acc.RemoveRange(index, 2);
                acc.Insert(index, temp);
            }
            this.value = acc[0]; 
        }
    }
}
