/*
 * Holds one block of encoded bytes and hands out strings cut from it, each through its own
 * numbered getter. The static constructor creates a 44-slot cache of nulls and rewrites the byte
 * array in place by XOR-ing every byte with its position and with 170. Each getter returns its
 * cache slot when it is already set; otherwise it calls Decode with a fixed offset and length.
 * Decode reads that byte range as UTF-8, stores the string in the slot and returns it, so later
 * calls reuse the stored string instead of decoding again.
 */
using System.Text;
namespace App.Strings
{
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
    internal class StringTable
    {
        /// <summary>
        /// Once the static constructor has run, this holds the decoded bytes for all entries laid
        /// end to end. Each getter's range starts where the previous one ends (0+18=18, 18+39=57,
        /// 57+11=68), so changing one entry's length shifts every offset after it.
        /// </summary>
        internal static byte[] EncodedBytes;
        /// <summary>
        /// One slot per getter, indexed by the number in the getter's name, where null means the
        /// entry has not been decoded yet.
        /// </summary>
        internal static string[] CachedStrings;
        /// <summary>
        /// All three arguments come from the caller, so the index must match the getter's own slot.
        /// A mismatch would store the string where a different getter looks for it.
        /// Encoding.UTF8.GetString throws ArgumentOutOfRangeException when offset plus length runs
        /// past the end of the array.
        /// </summary>
        private static string Decode(int index, int offset, int length)
        {
            string value = Encoding.UTF8.GetString(EncodedBytes, offset, length);
            CachedStrings[index] = value;
            return value;
        }
        /// <summary>
        /// Every getter follows this pattern: the ?? operator returns the cached string when the
        /// slot is set, and calls Decode only when the slot is null. For example, the first call
        /// here decodes bytes 0 through 17 (18 bytes) into slot 0, and later calls return slot 0
        /// directly.
        /// </summary>
        public static string GetString0()
        {
            return CachedStrings[0] ?? Decode(0, 0, 18);
        }
        public static string GetString1()
        {
            return CachedStrings[1] ?? Decode(1, 18, 39);
        }
        public static string GetString2()
        {
            return CachedStrings[2] ?? Decode(2, 57, 11);
        }
        public static string GetString3()
        {
            return CachedStrings[3] ?? Decode(3, 68, 7);
        }
        public static string GetString4()
        {
            return CachedStrings[4] ?? Decode(4, 75, 1);
        }
        /// <summary>
        /// A length of 0 makes Decode return a zero-length string rather than null, so this slot
        /// counts as filled after the first call. It shares offset 76 with the next entry because
        /// it covers no bytes.
        /// </summary>
        public static string GetString5()
        {
            return CachedStrings[5] ?? Decode(5, 76, 0);
        }
        public static string GetString6()
        {
            return CachedStrings[6] ?? Decode(6, 76, 17);
        }
        public static string GetString7()
        {
            return CachedStrings[7] ?? Decode(7, 93, 11);
        }
        public static string GetString8()
        {
            return CachedStrings[8] ?? Decode(8, 104, 6);
        }
        public static string GetString9()
        {
            return CachedStrings[9] ?? Decode(9, 110, 9);
        }
        public static string GetString10()
        {
            return CachedStrings[10] ?? Decode(10, 119, 6);
        }
        public static string GetString11()
        {
            return CachedStrings[11] ?? Decode(11, 125, 8);
        }
        public static string GetString12()
        {
            return CachedStrings[12] ?? Decode(12, 133, 8);
        }
        public static string GetString13()
        {
            // This entry takes 71 bytes starting at 141, so the next range begins at 141+71=212.
            return CachedStrings[13] ?? Decode(13, 141, 71);
        }
        public static string GetString14()
        {
            return CachedStrings[14] ?? Decode(14, 212, 6);
        }
        public static string GetString15()
        {
            return CachedStrings[15] ?? Decode(15, 218, 27);
        }
        public static string GetString16()
        {
            return CachedStrings[16] ?? Decode(16, 245, 16);
        }
        /// <summary>
        /// This entry takes 63 bytes starting at 261, so the next range begins at 261+63=324.
        /// </summary>
        public static string GetString17()
        {
            return CachedStrings[17] ?? Decode(17, 261, 63);
        }
        public static string GetString18()
        {
            return CachedStrings[18] ?? Decode(18, 324, 9);
        }
        public static string GetString19()
        {
            return CachedStrings[19] ?? Decode(19, 333, 40);
        }
        public static string GetString20()
        {
            return CachedStrings[20] ?? Decode(20, 373, 18);
        }
        public static string GetString21()
        {
            return CachedStrings[21] ?? Decode(21, 391, 62);
        }
        public static string GetString22()
        {
            return CachedStrings[22] ?? Decode(22, 453, 8);
        }
        public static string GetString23()
        {
            return CachedStrings[23] ?? Decode(23, 461, 35);
        }
        public static string GetString24()
        {
            return CachedStrings[24] ?? Decode(24, 496, 37);
        }
        public static string GetString25()
        {
            return CachedStrings[25] ?? Decode(25, 533, 37);
        }
        public static string GetString26()
        {
            return CachedStrings[26] ?? Decode(26, 570, 32);
        }
        public static string GetString27()
        {
            return CachedStrings[27] ?? Decode(27, 602, 24);
        }
        public static string GetString28()
        {
            return CachedStrings[28] ?? Decode(28, 626, 33);
        }
        public static string GetString29()
        {
            return CachedStrings[29] ?? Decode(29, 659, 44);
        }
        public static string GetString30()
        {
            return CachedStrings[30] ?? Decode(30, 703, 25);
        }
        public static string GetString31()
        {
            return CachedStrings[31] ?? Decode(31, 728, 41);
        }
        public static string GetString32()
        {
            return CachedStrings[32] ?? Decode(32, 769, 35);
        }
        public static string GetString33()
        {
            return CachedStrings[33] ?? Decode(33, 804, 16);
        }
        public static string GetString34()
        {
            return CachedStrings[34] ?? Decode(34, 820, 30);
        }
        public static string GetString35()
        {
            return CachedStrings[35] ?? Decode(35, 850, 23);
        }
        public static string GetString36()
        {
            return CachedStrings[36] ?? Decode(36, 873, 28);
        }
        public static string GetString37()
        {
            return CachedStrings[37] ?? Decode(37, 901, 20);
        }
        public static string GetString38()
        {
            return CachedStrings[38] ?? Decode(38, 921, 12);
        }
        public static string GetString39()
        {
            return CachedStrings[39] ?? Decode(39, 933, 39);
        }
        public static string GetString40()
        {
            return CachedStrings[40] ?? Decode(40, 972, 29);
        }
        public static string GetString41()
        {
            return CachedStrings[41] ?? Decode(41, 1001, 19);
        }
        public static string GetString42()
        {
            return CachedStrings[42] ?? Decode(42, 1020, 19);
        }
        /// <summary>
        /// This is the last entry, covering bytes 1039 through 1044, which ends the chain of ranges
        /// at 1045.
        /// </summary>
        public static string GetString43()
        {
            return CachedStrings[43] ?? Decode(43, 1039, 6);
        }
        /// <summary>
        /// The runtime runs this once, before the first access to any static member of the class.
        /// Both arrays therefore exist, and the bytes are already rewritten, before any getter or
        /// Decode reads them.
        /// </summary>
        static StringTable()
        {
            // There are 44 slots, one for each getter from 0 to 43. They all start null, and that
            // null is what makes each getter's first call go through Decode.
            CachedStrings = new string[44];
            EncodedBytes = new byte[]{209,208,136,220,221,202,222,228,198,131,157,129,221,151,217,133,199,198,235,252,242,250,255,233,146,227,194,222,213,210,199,198,229,249,193,237,174,201,222,194,207,163,215,232,232,180,182,218,202,233,247,250,251,236,239,242,224,195,226,254,245,242,231,230,133,153,161,141,171,157,158,130,144,217,192,204,138,142,135,128,148,136,157,166,154,154,158,136,149,221,156,158,145,140,196,136,240,235,179,248,179,180,254,176,149,129,175,168,168,166,151,170,188,175,175,184,172,186,128,145,187,176,155,180,175,132,187,179,94,92,73,91,75,78,79,89,75,85,65,85,67,79,80,81,74,72,2,22,17,94,76,84,31,80,95,95,66,69,91,89,36,102,125,101,122,102,109,120,118,108,109,96,101,104,97,118,52,120,119,116,49,105,45,50,98,102,114,125,127,116,59,116,9,8,13,26,29,64,31,25,3,23,21,18,89,18,23,0,8,50,28,68,49,13,21,26,27,29,24,5,2,7,7,79,101,100,37,60,34,59,37,44,55,55,47,44,39,36,43,32,41,117,59,54,51,62,44,45,62,58,51,48,34,62,59,59,133,193,219,198,192,199,216,217,210,208,154,142,137,198,212,204,151,215,209,218,219,209,207,216,156,222,197,221,194,222,213,192,254,228,229,232,237,224,233,254,172,224,239,236,169,230,244,236,181,237,169,182,232,254,240,244,246,242,228,244,187,251,253,246,143,133,155,140,150,194,141,157,139,206,139,132,159,139,133,186,150,146,142,156,161,202,154,197,150,202,149,195,151,198,150,198,169,255,172,252,171,249,170,250,163,251,162,248,165,247,160,244,191,233,190,234,191,156,179,179,188,182,179,165,191,184,186,245,79,89,90,70,92,21,12,69,86,87,80,82,28,8,11,68,74,82,21,90,81,81,72,79,93,95,30,92,67,91,64,92,107,126,124,102,99,110,111,98,103,112,46,98,105,106,43,115,43,52,104,108,124,115,117,126,61,114,115,114,115,100,103,58,25,31,9,27,26,25,13,1,11,7,1,21,3,43,13,6,31,21,11,28,40,30,16,20,22,18,4,30,4,89,55,29,47,40,35,8,61,54,34,46,98,32,33,45,42,34,32,107,22,50,59,60,48,44,57,11,51,63,57,53,55,35,59,39,132,232,192,204,205,196,237,222,219,205,195,129,192,206,202,204,201,211,221,221,144,243,213,222,215,221,195,212,224,214,216,220,238,234,252,230,252,161,207,229,231,224,235,192,245,254,234,230,186,216,202,216,205,215,217,217,168,179,213,227,228,248,230,181,142,132,159,135,130,128,141,137,139,141,135,193,138,142,135,128,148,136,157,217,152,150,144,152,200,211,151,148,130,187,157,150,175,165,187,172,141,167,169,174,169,227,179,181,167,181,176,160,190,245,155,177,187,188,183,180,188,180,240,189,191,180,177,187,89,78,8,79,65,93,12,101,67,81,68,86,71,85,65,108,126,1,24,117,87,92,89,83,65,86,16,90,83,78,20,92,121,43,109,100,126,123,117,35,34,80,107,104,118,119,109,107,125,59,107,124,108,105,121,111,50,112,120,116,117,124,58,89,3,8,13,7,173,200,13,77,12,160,195,14,70,2,10,6,21,21,12,11,31,27,29,83,49,18,28,29,31,25,19,85,6,34,43,44,32,60,41,5,55,33,3,45,47,34,42,49,116,13,57,53,55,59,61,41,55,18,35,40,56,52,122,123,132,253,201,197,199,203,205,217,199,226,211,216,200,196,132,215,223,207,205,203,208,218,216,147,146,224,197,210,213,210,199,198,183,240,184,244,194,230,239,232,236,64,39,224,166,241,71,36,246,242,252,248,210,246,255,248,252,80,55,240,182,254,250,227,41,74,132,128,138,142,204,130,151,195,133,153,150,142,150,132,158,154,159,156,138,179,149,158,151,157,131,148,181,159,145,150,161,235,173,187,188,160,190,247,226,134,178,179,169,231,165,170,250,173,189,171,183,185,181,190,179,161,240,189,191,180,177,187,233,140,73,19,14,92,73,89,99,64,84,72,80,70,80,64,26,72,76,88,76,75,89,89,28,123,81,67,82,64,85,71,111,66,76,51,46,78,111,121,107,117,97,117,99,39,118,96,105,107,119,119,109,122,38,61,65,102,115,114,115,100,103,40,17,91,21,69,78,34,31,10,95,24,81,28,42,14,7,0,20,184,223,24,94,30,8,20,4,18,20,16,86,20,27,24,106,56,61,42,43,60,63,34,99,5,33,45,46,38,100,43,59,123,57,45,55,41,61,158,245,144,243,62,37,50,32,20,201,223,193,223,207,219,201,141,199,209,210,206,212,157,132,224,200,201,215,131,158};
            // This is a single pass over every byte, rewritten in place. XOR is its own inverse,
            // so running the loop a second time would bring back the stored bytes. Only the
            // once-only static constructor keeps the getters reading the rewritten form.
            for (int index = 0; index < EncodedBytes.Length; index++)
            {
                // The position is XOR-ed in as an int and the result is cast back to byte, so only
                // the position's low 8 bits affect the outcome. For example, at position 300 the
                // mixing value is 300 & 255 = 44, XOR-ed together with 170.
                EncodedBytes[index] = (byte)(EncodedBytes[index] ^ index ^ 170);
            }
        }
    }
}
