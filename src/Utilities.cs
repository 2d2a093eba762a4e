using System;
namespace NextGenLib
{
    public static class Utilities
    {
        /// <summary>
        /// A "0" byte produces an empty string, so NUL padding adds nothing to the name.
        /// </summary>
        public static string GetNameFromBuffer(string str)
        {
            string name = string.Empty;
            if (str != "0")
            {
                name = Convert.ToChar(int.Parse(str)).ToString();
            }
            return name;
        }

        /// <summary>
        /// Reads the four bytes as received, in the order BitConverter reads them.
        /// </summary>
        public static int BytesToInt32(byte[] data)
        {
            return BitConverter.ToInt32(data, 0);
        }

        public static float ByteToSingle(byte[] data)
        {
            return BitConverter.ToSingle(data, 0);
        }

        /// <summary>
        /// The caller passes a byte's decimal text, so this is the number that text stands for.
        /// </summary>
        public static int ParseDecimal(string str)
        {
            return int.Parse(str);
        }
    }
}
