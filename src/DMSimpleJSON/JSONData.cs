/*
 * Holds a JSON scalar as a char array XORed with a per-process key and with the four low bytes of
 * the string's hash. The Value getter undoes both XORs in a shared static buffer, then checks the
 * hash before returning. The typed constructors go through the inherited As* setters. Serialize
 * writes the first binary tag, in the order int, float, double, bool, whose round trip gives the
 * same Value text, and otherwise writes the plain string.
 */
using System.IO;
using System;

namespace DMSimpleJSON
{
	// Simple JSON data object. Keeps the value and allows string conversion.
	public class JSONData : JSONNode
	{
		private int hashCode;
		public static char[] keys = Str2SecretKey(Guid.NewGuid().ToString());
		private char[] m_Data;

		public static char[] Str2SecretKey(string str)
		{
			// For a hash whose remainder by 6 is 2, the shift is 3 and the mask is 8.
			char mask = (char)(1 << (1 + str.GetHashCode() % 6));
            char[] keyChars = str.ToCharArray();
            // Only every fourth char gets the mask bit, starting at index 0.
            for (int i = 0; i < keyChars.Length; i += 4)
            {
				keyChars[i] |= mask;
            }

            return keyChars;
		}

		public override string Value
		{
			get
			{
                int len = m_Data.Length;
                int keylength = keys.Length;
                // Values longer than the 10240-char staticData make Array.Copy throw.
                Array.Copy(m_Data, staticData, len);

                cc[0] = (char)(hashCode & 0xff);
                cc[1] = (char)((hashCode >> 8) & 0xff);
                cc[2] = (char)((hashCode >> 16) & 0xff);
                cc[3] = (char)((hashCode >> 24) & 0xff);

                // The key offset depends only on length: with a 36-char GUID string, a 5-char
                // value starts at key index 5.
                int keyIndex = (len % keylength);
                int i = -1;
                while (++i < len)
                {
                    staticData[i] = (char)(staticData[i] ^ keys[keyIndex]);

                    // XOR is order-independent, so undoing key then hash matches the setter's
                    // hash-then-key.
                    staticData[i] = (char)(staticData[i] ^ cc[i & 3]);

                    if (++keyIndex >= keylength)
                        keyIndex = 0;
                }

                string result = new string(staticData, 0, len);

                // A mismatch resets the stored value to empty, so later reads also return empty.
                if (result.GetHashCode() != hashCode)
                {
                    Value = string.Empty;
                    return string.Empty;
                }

                return result;
            }
			set
            {
                string valueValue = value;

                // Substitution applies only while JSON.Parse has set ReplaceDic, and a null value
                // throws here or at GetHashCode.
                if (JSONNode.ReplaceDic != null && JSONNode.ReplaceDic.ContainsKey(value))
                {
                    valueValue = JSONNode.ReplaceDic[value];
                }

                hashCode =  valueValue.GetHashCode();

                char[] temp = valueValue.ToCharArray();
                int len = temp.Length;
                int keylength = keys.Length;

                // For hash 0x12345678, cc becomes 0x78, 0x56, 0x34, 0x12, and char i uses cc[i &
                // 3].
                cc[0] = (char)(hashCode & 0xff);
                cc[1] = (char)((hashCode >> 8) & 0xff);
                cc[2] = (char)((hashCode >> 16) & 0xff);
                cc[3] = (char)((hashCode >> 24) & 0xff);

                int keyIndex = (len % keylength);
                int i = -1;
                while (++i < len)
                {
                    temp[i] = (char)(temp[i] ^ cc[i & 3]);

                    temp[i] = (char)(temp[i] ^ keys[keyIndex]);

                    if (++keyIndex >= keylength)
                        keyIndex = 0;
                }

                m_Data = temp;
            }
		}

        public JSONData(string aData)
		{
			Value = aData;
		}
		public JSONData(float aData)
		{
			AsFloat = aData;
		}
		public JSONData(double aData)
		{
			AsDouble = aData;
		}
		public JSONData(bool aData)
		{
			AsBool = aData;
		}
		public JSONData(int aData)
		{
			AsInt = aData;
		}

		/// <summary>
		/// Both buffers are shared by every instance and overwritten on each get or set.
		/// </summary>
		public static char[] staticData = new char[1024 * 10];
		public static char[] cc = new char[4];

		public override string ToString ()
		{
			return "\"" + Escape(Value) + "\"";
		}
		public override string ToString (string aPrefix)
		{
			// aPrefix is ignored, and numbers and bools are also written quoted.
			return "\"" + Escape(Value) + "\"";
		}

        public override void Serialize(System.IO.BinaryWriter aWriter)
        {
            var tmp = new JSONData("");

            tmp.AsInt = AsInt;
            // Comparing the text after a round trip keeps a tag only when it does not change the
            // value.
            if (tmp.Value == Value)
            {
                aWriter.Write((byte)JSONBinaryTag.IntValue);
                aWriter.Write(AsInt);
                return;
            }
            tmp.AsFloat = AsFloat;
            if (tmp.Value == Value)
            {
                aWriter.Write((byte)JSONBinaryTag.FloatValue);
                aWriter.Write(AsFloat);
                return;
            }
            tmp.AsDouble = AsDouble;
            if (tmp.Value == Value)
            {
                aWriter.Write((byte)JSONBinaryTag.DoubleValue);
                aWriter.Write(AsDouble);
                return;
            }

            tmp.AsBool = AsBool;
            if (tmp.Value == Value)
            {
                aWriter.Write((byte)JSONBinaryTag.BoolValue);
                aWriter.Write(AsBool);
                return;
            }
            aWriter.Write((byte)JSONBinaryTag.Value);
            aWriter.Write(Value);
        }
	} // End of JSONData
}
