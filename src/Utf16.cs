namespace SolriLix
{
	// 从 Unicode 码位值转换为 UTF16，以支持汉字的不同长度表示方式
	class Utf16
	{
		// UTF16 表示是否包含分区方式的双 Unicode 编码，否则仅仅是一个 Unicode 字符
		public static string ToString(int n)
		{
			// 不是分区编码
			if (n < 0x10000)
				return ((char)n).ToString();

			// 高位字节与低位字节分离
			int v = n - 0x10000;
			// For 0x20000, v is 0x10000, giving high 0xD840 and low 0xDC00.
			int vH = 0xD800 + (v >> 10);
			int vL = 0xDC00 + (v & 0x3FF);

			// 构造 UTF16 字符串
			return new string(new char[] { (char)vH, (char)vL });
		}

		// 将 UTF16 字符串解释为数值
		// Return 0 if error
		public static int ToInt(string s)
		{
			if (string.IsNullOrEmpty(s))
				return 0;

			int n = s[0];
			// A leading high surrogate must be followed by its low one; only the first code point
			// is read.
			if (0xD800 <= n && n <= 0xDBFF)
			{
				if (s.Length < 2)
					return 0;
				int nH = s[0];
				int nL = s[1];
				n = ((nH - 0xD800) << 10) + 0x10000 + nL - 0xDC00;
			}

			return n;
		}
	}
}
