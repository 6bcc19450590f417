// Stand-in for the Anti-Cheat Toolkit's obscured types (CodeStage.AntiCheat.ObscuredTypes): each value is
// kept in memory XOR-ed with a key of its own and read back through the implicit conversions the game uses.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    static class ObscuredKey
    {
        static readonly Random random = new Random();

        internal static int Next()
        {
            lock (random)
            {
                return random.Next(1, int.MaxValue);
            }
        }
    }

    public struct ObscuredInt
    {
        int key;
        int hiddenValue;

        ObscuredInt(int value)
        {
            key = ObscuredKey.Next();
            hiddenValue = value ^ key;
        }

        public static implicit operator ObscuredInt(int value) { return new ObscuredInt(value); }

        public static implicit operator int(ObscuredInt value) { return value.hiddenValue ^ value.key; }

        public override string ToString() { return ((int)this).ToString(); }
    }

    public struct ObscuredFloat
    {
        int key;
        int hiddenValue;

        ObscuredFloat(float value)
        {
            key = ObscuredKey.Next();
            hiddenValue = BitConverter.SingleToInt32Bits(value) ^ key;
        }

        public static implicit operator ObscuredFloat(float value) { return new ObscuredFloat(value); }

        public static implicit operator float(ObscuredFloat value) { return BitConverter.Int32BitsToSingle(value.hiddenValue ^ value.key); }

        public override string ToString() { return ((float)this).ToString(); }
    }

    public struct ObscuredBool
    {
        int key;
        int hiddenValue;

        ObscuredBool(bool value)
        {
            key = ObscuredKey.Next();
            hiddenValue = (value ? 1 : 0) ^ key;
        }

        public static implicit operator ObscuredBool(bool value) { return new ObscuredBool(value); }

        public static implicit operator bool(ObscuredBool value) { return (value.hiddenValue ^ value.key) != 0; }

        public override string ToString() { return ((bool)this).ToString(); }
    }

    public sealed class ObscuredString
    {
        readonly int key;
        readonly char[] hiddenValue;

        ObscuredString(string value)
        {
            key = ObscuredKey.Next();
            hiddenValue = new char[value.Length];
            for (int i = 0; i < value.Length; i++)
            {
                hiddenValue[i] = (char)(value[i] ^ (key >> (i % 16)));
            }
        }

        string Decrypt()
        {
            var chars = new char[hiddenValue.Length];
            for (int i = 0; i < chars.Length; i++)
            {
                chars[i] = (char)(hiddenValue[i] ^ (key >> (i % 16)));
            }
            return new string(chars);
        }

        public static implicit operator ObscuredString(string value) { return value == null ? null : new ObscuredString(value); }

        public static implicit operator string(ObscuredString value) { return value == null ? null : value.Decrypt(); }

        public override string ToString() { return Decrypt(); }
    }
}
