/*
 * Holds window message identifiers as string constants and contains no logic. Each value is its
 * name with the Window_ prefix removed; for example, Window_1_3_2 holds "1_3_2". Headings such as
 * //1 group constants by their leading number, but the blocks repeat and some hold IDs with other
 * leading numbers, so the class is not sorted. Search by value before adding an ID so the same
 * value is not declared twice.
 */
namespace Revolve.Config
{
    /// <summary>
    /// These are const strings, so they are compile-time constants and can serve as switch case
    /// labels or attribute arguments.
    /// </summary>
    public class MessageId
    {
        //0
        public const string Window_0_1_1 = "0_1_1";
        /// <summary>
        /// Deeper levels add another underscore part. Here 0_1_2_1 and 0_1_2_2 share the prefix
        /// 0_1_2, but no constant holds 0_1_2 itself.
        /// </summary>
        public const string Window_0_1_2_1 = "0_1_2_1";
        public const string Window_0_1_2_2 = "0_1_2_2";
        public const string Window_0_1_3 = "0_1_3";
        public const string Window_0_1_4_1 = "0_1_4_1";
        public const string Window_0_1_4_2 = "0_1_4_2";
        public const string Window_0_2_1 = "0_2_1";
        public const string Window_0_2_2 = "0_2_2";
        //1
        public const string Window_1_1_1 = "1_1_1";
        /// <summary>
        /// This block runs from 1_1_1 to 1_1_3. The IDs 1_1_4 to 1_1_6 are declared further down
        /// under a second //1 heading.
        /// </summary>
        public const string Window_1_1_2 = "1_1_2";
        public const string Window_1_1_3 = "1_1_3";
        public const string Window_1_2_1 = "1_2_1";
        public const string Window_1_3_1 = "1_3_1";
        public const string Window_1_3_2 = "1_3_2";
        public const string Window_1_3_3 = "1_3_3";
        public const string Window_1_3_4 = "1_3_4";
        public const string Window_1_4_1 = "1_4_1";
        public const string Window_1_5_1 = "1_5_1";
        public const string Window_1_5_2 = "1_5_2";
        public const string Window_1_5_3 = "1_5_3";
        public const string Window_1_5_4 = "1_5_4";
        public const string Window_1_5_5 = "1_5_5";
        //2
        public const string Window_2_1_1_1 = "2_1_1_1";
        /// <summary>
        /// 2_1_1_1 is the only ID under 2_1_1. The 2_1_3 and 2_1_4 children appear later, in the
        /// second //2 block.
        /// </summary>
        public const string Window_2_1_2_1 = "2_1_2_1";
        public const string Window_2_1_2_2 = "2_1_2_2";
        public const string Window_2_1_2_3 = "2_1_2_3";
        /// <summary>
        /// A parent and its children both exist here: 2_2_1 sits alongside 2_2_1_1 to 2_2_1_3. A
        /// prefix match on these strings would therefore hit several IDs.
        /// </summary>
        public const string Window_2_2_1 = "2_2_1";
        public const string Window_2_2_1_1 = "2_2_1_1";
        public const string Window_2_2_1_2 = "2_2_1_2";
        public const string Window_2_2_1_3 = "2_2_1_3";
        public const string Window_2_3_1 = "2_3_1";
        public const string Window_2_3_2 = "2_3_2";
        public const string Window_2_3_3 = "2_3_3";
        public const string Window_2_4_1 = "2_4_1";
        public const string Window_2_4_1_1 = "2_4_1_1";
        public const string Window_2_4_1_2 = "2_4_1_2";
        public const string Window_2_4_1_3 = "2_4_1_3";
        public const string Window_2_5_1 = "2_5_1";
        public const string Window_2_5_2 = "2_5_2";
        public const string Window_2_5_3 = "2_5_3";
        //3
        public const string Window_3_0 = "3_0";
        public const string Window_3_1 = "3_1";
        //4
        public const string Window_4_1 = "4_1";
        public const string Window_4_2 = "4_2";
        //5
        public const string Window_5_1_1 = "5_1_1";
        public const string Window_5_1_2 = "5_1_2";
        public const string Window_5_1_3 = "5_1_3";
        public const string Window_5_1_3_1 = "5_1_3_1";
        public const string Window_5_2 = "5_2";
        public const string Window_5_3 = "5_3";
        public const string Window_5_3_1 = "5_3_1";
        public const string Window_5_4 = "5_4";
        public const string Window_5_4_1 = "5_4_1";
        public const string Window_5_4_1_1 = "5_4_1_1";
        //6
        public const string Window_6_1 = "6_1";
        public const string Window_6_3_2_1 = "6_3_2_1";
        public const string Window_6_7_6 = "6_7_6";
        public const string Window_6_8_1_1 = "6_8_1_1";
        public const string Window_6_8_1_2 = "6_8_1_2";
        //1
        public const string Window_1_1_4 = "1_1_4";
        public const string Window_1_1_5 = "1_1_5";
        public const string Window_1_1_6 = "1_1_6";
        public const string Window_5_4_1_2 = "5_4_1_2";
        public const string Window_5_3_1_1 = "5_3_1_1";
        //7
        public const string Window_7_1 = "7_1";
        //8
        public const string Window_8_2_1 = "8_2_1";
        public const string Window_8_2_2 = "8_2_2";
        public const string Window_8_2_3 = "8_2_3";
        public const string Window_8_2_4 = "8_2_4";
        public const string Window_8_2_5 = "8_2_5";
        //2
        public const string Window_2_1_2_4 = "2_1_2_4";
        public const string Window_2_3_5 = "2_3_5";
        public const string Window_2_3_4 = "2_3_4";
        public const string Window_2_5_4 = "2_5_4";
        public const string Window_2_1_3_1 = "2_1_3_1";
        public const string Window_2_1_3_2 = "2_1_3_2";
        public const string Window_2_1_4_1 = "2_1_4_1";
        public const string Window_2_1_4_2 = "2_1_4_2";
        public const string Window_2_4_2 = "2_4_2";
        //5
        public const string Window_5_4_1_3 = "5_4_1_3";
        //6
        public const string Window_8_1_4 = "8_1_4";
        public const string Window_8_1_1 = "8_1_1";
        public const string Window_8_1_3 = "8_1_3";
        public const string Window_8_1_2 = "8_1_2";
        public const string Window_3_1_1 = "3_1_1";
        public const string Window_3_1_2 = "3_1_2";
        public const string Window_3_1_3 = "3_1_3";
        public const string Window_3_2_1 = "3_2_1";
        public const string Window_6_3_2_2 = "6_3_2_2";
    }
}
