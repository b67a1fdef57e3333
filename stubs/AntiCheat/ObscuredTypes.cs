// Stand-in for the Anti-Cheat Toolkit's obscured types (CodeStage.AntiCheat.ObscuredTypes).
// Values are kept as they are (no encryption); the types only give the conversions the game uses.
namespace CodeStage.AntiCheat.ObscuredTypes
{
    public struct ObscuredInt
    {
        /// <summary>
        /// Unlike the toolkit's type, which keeps a decoy copy of the value for its cheating
        /// detector to compare on reads, nothing here is ever checked or reported.
        /// </summary>
        private int value;

        public static implicit operator ObscuredInt(int value) { return new ObscuredInt { value = value }; }
        public static implicit operator int(ObscuredInt obscured) { return obscured.value; }
        public static ObscuredInt operator ++(ObscuredInt input) { return input.value + 1; }

        public override string ToString() { return value.ToString(); }
    }

    public struct ObscuredByte
    {
        private byte value;

        public static implicit operator ObscuredByte(byte value) { return new ObscuredByte { value = value }; }
        public static implicit operator byte(ObscuredByte obscured) { return obscured.value; }

        public override string ToString() { return value.ToString(); }
    }

    public struct ObscuredBool
    {
        private bool value;

        public static implicit operator ObscuredBool(bool value) { return new ObscuredBool { value = value }; }
        public static implicit operator bool(ObscuredBool obscured) { return obscured.value; }

        public override string ToString() { return value.ToString(); }
    }

    public class ObscuredString
    {
        private readonly string value;

        private ObscuredString(string value) { this.value = value; }

        public static implicit operator ObscuredString(string value) { return value == null ? null : new ObscuredString(value); }
        public static implicit operator string(ObscuredString obscured) { return obscured == null ? null : obscured.value; }

        public override string ToString() { return value; }
    }
}
