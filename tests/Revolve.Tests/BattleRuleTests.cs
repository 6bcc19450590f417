using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml;
using Core.Command.Communication;
using Core.Data;
using Core.Data.Value;
using Core.Data.Value.Accessor;
using Core.DependencyInjection;
using Core.Process;
using Core.Utility;
using Game.Battle.Effect.Action;
using Xunit;
using String = Core.Data.Value.String;

namespace Revolve.Tests
{
    /// <summary>A mapping read from text, as the asset bundle mapping reads its files.</summary>
    sealed class TextInjector : InjectorXMLMapping
    {
        /// <summary>
        /// ReadMap only runs when IsMappingFile accepts the text; otherwise the map stays empty and
        /// every lookup finds nothing.
        /// </summary>
        public TextInjector(string xml)
        {
            map = new Dictionary<string, InstanceMap>();
            using (var reader = XmlReader.Create(new StringReader(xml)))
            {
                if (IsMappingFile(reader))
                {
                    ReadMap(reader);
                }
            }
        }
    }

    public class BattleRuleTests
    {
        /// <summary>
        /// Destroying the Manager first gives each test a new data tree, so values from another
        /// test can't be read. Paths such as "T/X" resolve through the object registered here.
        /// </summary>
        static Core.Data.Object Table(string root)
        {
            Singleton<Manager>.Destroy();
            var obj = new Core.Data.Object();
            Singleton<Manager>.Instance.Set(root, obj);
            return obj;
        }

        [Fact]
        public void IntegerArithmeticClampsToTheIntRange()
        {
            // Integer arithmetic saturates: MaxValue + 1 stays at MaxValue instead of wrapping to
            // MinValue.
            Assert.Equal(int.MaxValue, (new Integer(int.MaxValue) + new Integer(1)).ValueToInteger());
            Assert.Equal(int.MinValue, (new Integer(int.MinValue) - new Integer(1)).ValueToInteger());
            // 2^20 * 2^20 = 2^40 is far past the int range, so the product clamps to MaxValue.
            Assert.Equal(int.MaxValue, (new Integer(1 << 20) * new Integer(1 << 20)).ValueToInteger());
            Assert.Equal(-7, (new Integer(-3) - new Integer(4)).ValueToInteger());
        }

        [Fact]
        public void BuffOverwriteModesAndBuffs()
        {
            // The master value is 1000. A "Limit" string switches the mode, so the 400 that
            // follows is a limited overwrite.
            var power = new Buff(1000);
            power.Overwrite(new String("Limit"));
            power.Overwrite(new Integer(400));
            Assert.Equal(400, power.ValueToInteger());
            // LimitEnd drops the limited 400 and gives back the master 1000.
            power.Overwrite(new String("LimitEnd"));
            Assert.Equal(1000, power.ValueToInteger());

            // LimitEnd only ends a Limit; OverWriteEnd always goes back to the master value.
            power.Overwrite(new Integer(300));
            // No Limit is active here, so this leaves the plain 300 in place.
            power.Overwrite(new String("LimitEnd"));
            Assert.Equal(300, power.ValueToInteger());
            power.Overwrite(new String("OverWriteEnd"));
            Assert.Equal(1000, power.ValueToInteger());

            // A buff changes the value in place and keeps it through an overwrite of the base; the total stops at 0.
            var unused = power + new Integer(500);
            // The base becomes 1200 and the +500 buff survives: 1200 + 500 = 1700.
            power.Overwrite(new Buff(1200));
            Assert.Equal(1700, power.ValueToInteger());
            // 1700 - 3000 would be -1300, but the total stops at 0.
            unused = power - new Integer(3000);
            Assert.Equal(0, power.ValueToInteger());
        }

        [Fact]
        public void CalculatorAppliesOperatorsByPriorityAndAssignsLast()
        {
            var table = Table("T");
            table.AddValue("X", new Integer(0));
            table.AddValue("Y", new Integer(0));

            var calculator = new Calculator();
            // Without priorities the multiplication binds first: 2 + 3 * 4 = 14. The assignment to
            // T/X happens last.
            calculator.Parse("'R'T/X'O'='C'2'O'+'C'3'O'*'C'4");
            calculator.Run(new ProcessingParam());
            Assert.Equal(14, Singleton<Manager>.Instance.GetValue("T/X").ValueToInteger());

            // A priority on the add puts it before the multiplication.
            calculator = new Calculator();
            // With priority 1 on the add: (2 + 3) * 4 = 20.
            calculator.Parse("'R'T/Y'O'='C'2'O,1'+'C'3'O'*'C'4");
            calculator.Run(new ProcessingParam());
            Assert.Equal(20, Singleton<Manager>.Instance.GetValue("T/Y").ValueToInteger());
        }

        [Fact]
        public void AccessorsReadFormattedPathsAndFilteredCounts()
        {
            var table = Table("T");
            var cards = new Core.Data.Object();
            table.AddObject("Cards", cards);
            foreach (var power in new[] { 500, 1500, 2500 })
            {
                var card = new Core.Data.Object();
                card.AddValue("Power", new Integer(power));
                // Each card is keyed by its own power as text, so the formatted path below can
                // name one.
                cards.AddObject(power.ToString(), card);
            }

            // {0} is filled from the injected "Key" accessor, giving T/Cards/1500/Power.
            var reference = new Reference("T/Cards/{0}/Power");
            reference.InstanceInjection("Key", new Constant("string", "1500"));
            Assert.Equal(1500, reference.Value().ValueToInteger());

            var count = new ObjectCount("T/Cards");
            // Over keeps the bound itself, so 1500 and 2500 pass and 500 does not: a count of 2.
            count.InstanceInjection("Filter", Filter("Power", "Over", "1500"));
            Assert.Equal(2, count.Value().ValueToInteger());

            // 1500 from the reference plus 2 from the count.
            var sum = new Calculation(reference, count, new Core.Data.Value.Operator.Add());
            Assert.Equal(1502, sum.Value().ValueToInteger());
        }

        /// <summary>
        /// Builds the filter from the same string Key/Comp/Value arguments a mapping would supply.
        /// </summary>
        static Filter Filter(string key, string comp, string value)
        {
            var args = new Arguments();
            args.Add("Key", "string", key);
            args.Add("Comp", "string", comp);
            args.Add("Value", "string", value);
            var filter = new Filter();
            filter.ArgumentsInjection(args);
            return filter;
        }

        [Fact]
        public void FilterComparesByKindAndFailsOnAMissingValue()
        {
            var card = new Core.Data.Object();
            card.AddValue("Power", new Integer(1500));
            card.AddValue("Name", new String("Golem"));

            // At exactly 1500, Over and Fewer both pass and Less fails, so only Less is strict.
            Assert.True(Filter("Power", "Over", "1500").check(card));
            Assert.True(Filter("Power", "Fewer", "1500").check(card));
            Assert.False(Filter("Power", "Less", "1500").check(card));
            Assert.True(Filter("Power", "More", "1000").check(card));
            Assert.True(Filter("Name", "Equal", "Golem").check(card));
            Assert.False(Filter("Name", "NotEqual", "Golem").check(card));
            // A key the object lacks fails every comparison, even NotEqual.
            Assert.False(Filter("Level", "NotEqual", "1").check(card));

            // The injections have empty names, so their order decides: {0} = "er" makes "Power",
            // and {1} = "1500".
            var formatted = Filter("Pow{0}", "Equal", "{1}");
            formatted.InstanceInjection("", new Constant("string", "er"));
            formatted.InstanceInjection("", new Constant("string", "1500"));
            Assert.True(formatted.check(card));
        }

        [Fact]
        public void InjectorBuildsTypedArgumentsAndPerCallArgumentsByName()
        {
            // Each Argument type gives its own value class, and an unknown type falls back to a
            // String. An Argument with no text adds no value. When two Items share a name, only
            // the first is used.
            var injector = new TextInjector(@"<Mapping>
  <Item name='Item' type='Core.Data.Object'>
    <Argument name='S' type='String'>text</Argument>
    <Argument name='I' type='int'>7</Argument>
    <Argument name='F' type='Float'>1.5</Argument>
    <Argument name='B' type='bool'>True</Argument>
    <Argument name='P' type='Buff'>100</Argument>
    <Argument name='E' type='Enum.Element'>2</Argument>
    <Argument name='U' type='Unknown'>raw</Argument>
    <Argument name='Skipped' type='int'/>
    <Child name='Child' type='Core.Data.Object'>
      <Argument name='V' type='int'>1</Argument>
    </Child>
  </Item>
  <Item name='Item' type='Core.Data.Object'>
    <Argument name='S' type='String'>second</Argument>
  </Item>
</Mapping>");

            var args = new ArgumentsContainer();
            var childArgs = new Arguments();
            childArgs.Add("V", "int", "5");
            // Per-call arguments are matched to a Child by its name and replace the mapping's V=1.
            args.Set("Child", childArgs);
            var item = injector.Injection<Core.Data.Object>("Item", args);

            Assert.Equal("text", Assert.IsType<String>(item.GetValue("S")).ValueToString());
            Assert.Equal(7, Assert.IsType<Integer>(item.GetValue("I")).ValueToInteger());
            Assert.Equal(1.5f, Assert.IsType<Floating>(item.GetValue("F")).ValueToFloat());
            Assert.True(Assert.IsType<Core.Data.Value.Boolean>(item.GetValue("B")).ValueToBoolean());
            Assert.Equal(100, Assert.IsType<Buff>(item.GetValue("P")).MasterValue);
            Assert.Equal(2, Assert.IsType<Core.Data.Value.Enum.Element>(item.GetValue("E")).ValueToInteger());
            Assert.Equal("raw", Assert.IsType<String>(item.GetValue("U")).ValueToString());
            Assert.Null(item.GetValue("Skipped"));
            Assert.Equal(5, item.GetObject("Child").GetValue("V").ValueToInteger());
            Assert.Null(injector.Injection<Core.Data.Object>("Missing"));
        }

        [Fact]
        public void EngineGoesToCallsAndWaitsForCommands()
        {
            // A new LocalConnector keeps connections from other tests out of this one.
            Singleton<LocalConnector>.Destroy();
            var game = Table("Game");
            game.AddValue("BattleGameStatus", new String(string.Empty));
            // The test keeps this value object and reads it after SetGameState runs, so the state
            // must be written into it.
            var status = game.GetValue("BattleGameStatus");

            // Entry calls Sub (which sets "Sub"), then waits for a Continue that sends it to Goto (which sets "Goto").
            var injector = new TextInjector(@"<Mapping>
  <Entry name='Entry' type='Core.Process.BehaviorContainer'>
    <Call name='Call' type='Game.Battle.Effect.Action.CallProcess'><Argument name='Next' type='string'>Sub</Argument></Call>
    <Wait name='Wait' type='Game.Battle.Wait'><Argument name='Next' type='string'>Goto</Argument></Wait>
  </Entry>
  <Sub name='Sub' type='Game.Battle.SetGameState'><Argument name='State' type='string'>Sub</Argument></Sub>
  <Goto name='Goto' type='Game.Battle.SetGameState'><Argument name='State' type='string'>Goto</Argument></Goto>
</Mapping>");
            var engine = new Engine();
            var communicator = Communicator.CreateLocalCommunicator();
            communicator.Connect("Engine-Test");
            // The engine's private fields are set directly, with an empty stack and Entry as the
            // running behavior.
            Set(engine, "injector", injector);
            Set(engine, "communicator", communicator);
            Set(engine, "processStack", new Stack<Behavior>());
            Set(engine, "processBehavior", injector.Injection<Behavior>("Entry"));
            engine.Play();
            // ui connects under the same name as the engine's communicator, so it receives what
            // the engine sends.
            var ui = Communicator.CreateLocalCommunicator();
            ui.Connect("Engine-Test");

            // The first step runs CallProcess, which pushes Entry and enters Sub. The second step
            // runs Sub and pops back to Entry.
            engine.Processing();
            Assert.Equal(1, engine.ProcessStackCount);
            engine.Processing();
            Assert.Equal("Sub", status.ValueToString());
            Assert.Equal(0, engine.ProcessStackCount);

            // Back in Entry, Wait asks for a wait and the engine sleeps until a command comes.
            engine.Processing();
            var wait = new JSONCommunicateObject();
            wait.ConvertFromJson(ui.GetCommand());
            Assert.Equal("Wait", wait.GetValue("Name"));
            // Without a command, further steps leave the state untouched.
            engine.Processing();
            engine.Processing();
            Assert.Equal("Sub", status.ValueToString());

            var command = new JSONCommunicateObject();
            command.SetName("Continue");
            ui.Send(command.ConvertToJson());
            // The Continue moves to Goto as a plain jump, so the stack stays empty.
            engine.Processing();
            engine.Processing();
            Assert.Equal("Goto", status.ValueToString());
            Assert.Equal(0, engine.ProcessStackCount);
        }

        [Fact]
        public void RandomSelectCardsWithoutFormatValuesUsesItsArguments()
        {
            Singleton<LocalConnector>.Destroy();
            Table("Game").AddObject("Card", new Core.Data.Object());
            Singleton<Manager>.Instance.GetObject("Game/Card").AddObject("c1", new Core.Data.Object());
            var select = new TextInjector(@"<Mapping>
  <Pick name='Pick' type='Game.Battle.Effect.Action.RandomSelectCards'>
    <Argument name='Out' type='string'>Picked</Argument>
    <Argument name='Host' type='string'>PlayerOne</Argument>
  </Pick>
</Mapping>").Injection<Behavior>("Pick");
            // param and ui share the "Select-Test" connection name, so the request reaches ui and
            // the reply reaches the behavior.
            var param = new ProcessingParam { communicator = Communicator.CreateLocalCommunicator() };
            param.communicator.Connect("Select-Test");
            var ui = Communicator.CreateLocalCommunicator();
            ui.Connect("Select-Test");

            Assert.Equal(Behavior.State.Playing, select.Run(param));
            var request = new JSONCommunicateObject();
            request.ConvertFromJson(ui.GetCommand());
            Assert.Equal("PlayerOne", request.GetValue("Host"));
            // The behavior stays Playing until a Select reply arrives.
            Assert.Equal(Behavior.State.Playing, select.Run(param));

            var reply = new JSONCommunicateObject();
            reply.SetName("Select");
            reply.SetValue("Cards", "c1");
            ui.Send(reply.ConvertToJson());
            // The chosen card id is placed under the Out path, "Picked".
            Assert.Equal(Behavior.State.Finish, select.Run(param));
            Assert.NotNull(Singleton<Manager>.Instance.GetObject("Picked/c1"));
        }

        [Fact]
        public void CallProcessFillsNextFromAccessorsWithoutNextArgs()
        {
            var call = new CallProcess();
            var args = new Arguments();
            // With no Next arguments, {0} is filled from the accessor injected as "Target".
            args.Add("Next", "string", "{0}");
            call.ArgumentsInjection(args);
            call.InstanceInjection("Target", new Constant("string", "Sub"));
            var param = new ProcessingParam();
            call.Run(param);
            Assert.Equal("Sub", param.nextProcess);
        }

        static void Set(Engine engine, string field, object value)
        {
            // If the field name doesn't match, GetField returns null and this call throws.
            typeof(Engine).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(engine, value);
        }
    }
}
