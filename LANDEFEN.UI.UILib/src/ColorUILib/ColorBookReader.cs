/*
 * Loads a color book from an XmlDocument into ColorBook, ColorPage and ColorEntry objects.
 * ReadDocument finds the colorBook element and walks downward: book name, then pages, then each
 * page's color and entries, down to RGB triples. A triple is either plain decimal channels (RGB8)
 * or three-letter codes (RGB8Encrypt). Coded triples are decoded and then XORed with a mask built
 * from a name: the book name for page colors, the entry's own name for entries. Because of that,
 * element order in the XML matters.
 */
using System;
using System.Xml;

using LANDEFEN.MathLib;

namespace LANDEFEN.UI.UILib.ColorUILib
{
	internal class ColorBookReader
	{
		/// <summary>
		/// Index i in both channel arrays is the slot written in the rgb array: 0 red, 1 green, 2
		/// blue.
		/// </summary>
		private string[] mChannelNames;
		private string[] mChannelNamesEncrypt;
		private string mKeyBookName;
		private string mKeyColorEntry;
		private string mKeyColorName;
		private string mKeyColorPage;
		private string mKeyPageColor;
		private string mKeyRGB8;
		private string mKeyRGB8Encrypt;
		private string mKeyColorBook;

		public ColorBookReader()
		{
			mChannelNames = new string[] { "red",  "green", "blue" };
			mChannelNamesEncrypt = new string[] { "redEncrypt",  "greenEncrypt", "blueEncrypt" };
			mKeyBookName = "bookName";
			mKeyColorEntry = "colorEntry";
			mKeyColorName = "colorName";
			mKeyColorPage = "colorPage";
			mKeyPageColor = "pageColor";
			mKeyRGB8 = "RGB8";
			mKeyRGB8Encrypt = "RGB8Encrypt";
			mKeyColorBook = "colorBook";
		}

		/// <summary>
		/// Returns the book from the first top-level colorBook element, or null if the document is
		/// null, empty or has no such element; later colorBook elements are ignored.
		/// </summary>
		public ColorBook ReadDocument(XmlDocument doc, bool bFullRead)
		{
			if (doc == null || ! doc.HasChildNodes)
			{
				return null;
			}

			ColorBook cb = null;
			string name = null;

			for (XmlNode node = doc.FirstChild; node != null; node = node.NextSibling)
			{
				name = node.Name;

				if (name != null && name.CompareTo(mKeyColorBook) == 0)
				{
					cb = ReadColorBookNode(node, bFullRead);
					break;
				}
			}

			return cb;
		}

		/// <summary>
		/// When bFullRead is false, reading stops at bookName and the book has no pages. Pages that
		/// appear before bookName are dropped, because ReadColorPage returns null while cb.Name is
		/// still null. Without any bookName, the book comes back with a null Name and no pages.
		/// </summary>
		private ColorBook ReadColorBookNode(XmlNode root, bool bFullRead)
		{
			if (root == null || ! root.HasChildNodes)
			{
				return null;
			}

			ColorBook cb = new ColorBook();
			string name = null;

			for (XmlNode node = root.FirstChild; node != null; node = node.NextSibling)
			{
				name = node.Name;

				if (name != null)
				{
					if (name.CompareTo(mKeyBookName) == 0)
					{
						cb.Name = ReadColorBookName(node);
						if (! bFullRead)
						{
							break;
						}
					}
					else if (name.CompareTo(mKeyColorPage) == 0)
					{
						ColorPage cp = ReadColorPage(node, cb.Name);
						if (cp != null)
						{
							cb.ColorPages.Add(cp);
						}
					}
				}
			}

			return cb;
		}

		/// <summary>
		/// Returns the first text child of the element, or null if there is none.
		/// </summary>
		private string ReadColorBookName(XmlNode root)
		{
			if (root == null || ! root.HasChildNodes)
			{
				return null;
			}

			string retVal = null;
			string name = null;

			for (XmlNode node = root.FirstChild; node != null; node = node.NextSibling)
			{
				name = node.Name;

				if (name != null && node.NodeType == XmlNodeType.Text)
				{
					if (node.Value != null)
					{
						retVal = string.Copy(node.Value);
						break;
					}
				}
			}

			return retVal;
		}

		/// <summary>
		/// The page color is decoded with the book name as the mask key. If several RGB children
		/// are present, the last one read wins.
		/// </summary>
		private ColorPage ReadColorPage(XmlNode root, string bookName)
		{
			if (root == null || bookName == null || ! root.HasChildNodes)
			{
				return null;
			}

			ColorPage cp = new ColorPage();
			XmlNode childNode = root.FirstChild;
			XmlNode child = null;
			int i = 0;
			string name;
			byte[] rgb = new byte[3];

			while (childNode != null)
			{
				name = childNode.Name;

				if (name != null)
				{
					if (name.CompareTo(mKeyPageColor) == 0)
					{
						if (! childNode.HasChildNodes)
						{
							childNode = childNode.NextSibling;
							continue;
						}

						child = childNode.FirstChild;
						if (child == null)
						{
							childNode = childNode.NextSibling;
							continue;
						}

						rgb = new byte[3];
						ReadRGB(child, ref rgb, bookName);
						cp.PageColor = new FColor(System.Drawing.Color.FromArgb((int)rgb[0], (int)rgb[1], (int)rgb[2]));
					}
					else if (name.CompareTo(mKeyColorEntry) == 0)
					{
						ColorEntry ce = ReadColorEntry(childNode, bookName);
						if (ce != null)
						{
							cp.ColorEntries.Add(ce);
							i++;
						}
					}
				}

				childNode = childNode.NextSibling;
			}

			return cp;
		}

		/// <summary>
		/// Starts as Color.Empty with a null name, so an entry with no recognized children still
		/// yields an object. colorName must come before RGB8Encrypt, because the mask key is
		/// ce.Name at the moment the coded triple is read. FromArgb with three arguments gives an
		/// opaque color.
		/// </summary>
		private ColorEntry ReadColorEntry(XmlNode root, string bookName)
		{
			if (root == null || bookName == null || ! root.HasChildNodes)
			{
				return null;
			}

			XmlNode child = root.FirstChild;
			XmlNode grandChild = null;
			string name = null;
			byte[] rgb = new byte[3];

			ColorEntry ce = new ColorEntry(null, new FColor(System.Drawing.Color.Empty));

			for ( ; child != null; child = child.NextSibling)
			{
				name = child.Name;

				if (name != null)
				{
					if (name.CompareTo(mKeyColorName) == 0)
					{
						grandChild = child.FirstChild;

						if (grandChild != null && grandChild.NodeType == XmlNodeType.Text)
						{
							if (grandChild.Value != null)
							{
								ce.Name = string.Copy(grandChild.Value);
							}
						}
					}
					else if (name.CompareTo(mKeyRGB8) == 0)
					{
						ReadRGB8(child, ref rgb);
						ce.Value = new FColor(System.Drawing.Color.FromArgb((int)rgb[0], (int)rgb[1], (int)rgb[2]));
					}
					else if (name.CompareTo(mKeyRGB8Encrypt) == 0)
					{
						// rgb is shared across children and overwritten, so only the last RGB
						// element sets ce.Value.
						ReadRGB8Encrypt(child, ref rgb, ce.Name);
						ce.Value = new FColor(System.Drawing.Color.FromArgb((int)rgb[0], (int)rgb[1], (int)rgb[2]));
					}
				}
			}

 			return ce;
		}

		/// <summary>
		/// Walks node and its following siblings, decoding each RGB8 or RGB8Encrypt into rgb; later
		/// ones overwrite earlier ones.
		/// </summary>
		private void ReadRGB(XmlNode node, ref byte[] rgb, string colorName)
		{
			string name = null;

			for ( ; node != null; node = node.NextSibling)
			{
				name = node.Name;

				if (name != null)
				{
					if (name.CompareTo(mKeyRGB8) == 0)
					{
						ReadRGB8(node, ref rgb);
					}
					else if (name.CompareTo(mKeyRGB8Encrypt) == 0)
					{
						ReadRGB8Encrypt(node, ref rgb, colorName);
					}
				}
			}
		}

		/// <summary>
		/// rgb is zeroed first, so an element with no children, or any code shorter than three
		/// characters, leaves black.
		/// </summary>
		private void ReadRGB8Encrypt(XmlNode root, ref byte[] rgb, string colorName)
		{
			rgb[0] = 0;
			rgb[1] = 0;
			rgb[2] = 0;

			if (! root.HasChildNodes)
			{
				return;
			}

			XmlNode child = root.FirstChild;
			XmlNode grandChild = null;
			string name = null;
			string name2 = null;
			string encValue = null;
			string[] encChannels = new string[3];
			int[] encChannelChecks = new int[3];
			int i;

			for ( ; child != null; child = child.NextSibling)
			{
				// i = 3 marks "no channel matched", so elements with other names are skipped.
				i = 3;
				name = child.Name;

				if (name != null)
				{
					for (i = 0; i < 3; i++)
					{
						if (name.CompareTo(mChannelNamesEncrypt[i]) == 0)
						{
							break;
						}
					}
				}

				if (i < 3)
				{
					grandChild = child.FirstChild;
					if (grandChild != null)
					{
						name2 = grandChild.Name;
						if (name2 != null && grandChild.NodeType == XmlNodeType.Text)
						{
							if (encChannelChecks[i] == 0)
							{
								encValue = grandChild.Value;
							}

							if (encValue.Length < 3)
							{
								return;
							}

							encChannels[i] = string.Copy(encValue);

							encChannelChecks[i]++;
						}
					}
				}
			}

			// DecryptColor needs a code for all three channels; each code is decoded by its slot,
			// then the whole triple is masked.
			DecryptColor(colorName, encChannels, ref rgb[0], ref rgb[1], ref rgb[2]);

			encChannels = null;
		}

		/// <summary>
		/// Channels are decimal text; byte.Parse throws on text that is not an integer from 0 to
		/// 255. Missing channels stay 0, and a repeated channel overwrites the earlier one.
		/// </summary>
		private void ReadRGB8(XmlNode root, ref byte[] rgb)
		{
			rgb[0] = 0;
			rgb[1] = 0;
			rgb[2] = 0;

			if (! root.HasChildNodes)
			{
				return;
			}

			XmlNode child = root.FirstChild;
			XmlNode grandChild = null;
			string name = null;
			string name2 = null;
			string value = null;
			int i;
			int[] channelChecks = new int[3];

			for ( ; child != null; child = child.NextSibling)
			{
				i = 3;
				name = child.Name;

				if (name != null)
				{
					for (i = 0; i < 3; i++)
					{
						if (name.CompareTo(mChannelNames[i]) == 0)
						{
							break;
						}
					}
				}

				if (i < 3)
				{
					grandChild = child.FirstChild;
					if (grandChild != null)
					{
						name2 = grandChild.Name;
						if (name2 != null && grandChild.NodeType == XmlNodeType.Text)
						{
							value = string.Copy(grandChild.Value);
							rgb[i] = byte.Parse(value);
							channelChecks[i]++;
						}
					}
				}
			}
		}

		private void DecryptColor(string name, string[] encRGB, ref byte r, ref byte g, ref byte b)
		{
			uint mask = GetMaskFromName(name);

			r = DecodeByteVal(encRGB[0], 0);
			g = DecodeByteVal(encRGB[1], 1);
			b = DecodeByteVal(encRGB[2], 2);
         
			ApplyMask(mask, ref r, ref g, ref b);
		}

		/// <summary>
		/// Each character is XORed in at bit shift 0, 8, 16, then back to 0, so the mask uses only
		/// the low 24 bits. Example: "Ab" gives 0x41 ^ (0x62 &lt;&lt; 8) = 0x6241. An empty name
		/// gives 0, which leaves colors unchanged.
		/// </summary>
		private uint GetMaskFromName(string name)
		{
			uint mask = 0;
			int length = name.Length;
			int i = 0;
			int j = 0;

			for ( ; i < length; i++)
			{
				mask ^= (uint)name[i] << j;
				j += 8;
				j %= 24;
			}

			return mask;
		}

		/// <summary>
		/// The mask's top byte goes to red, the middle byte to green and the low byte to blue. With
		/// mask 0x6241, red is XORed with 0x00, green with 0x62 and blue with 0x41.
		/// </summary>
		private void ApplyMask(uint mask, ref byte r, ref byte g, ref byte b)
		{
			r = (byte)(r ^ (byte)((mask & 0xff0000) >> 16));
			g = (byte)(g ^ (byte)((mask & 0xff00) >> 8));
			b = (byte)(b ^ (byte)(mask & 0xff));
		}
 
		/// <summary>
		/// The three letters rotate roles with the channel index. The offset letter's distance from
		/// 'A' is subtracted from the other two letters, wrapping negatives by 26. Example for red,
		/// "DAK": left 'D' gives 3, offset 'A' gives 0, digit 'K' gives 10, so the result is (10
		/// &lt;&lt; 4) | 3 = 163.
		/// </summary>
		private byte DecodeByteVal(string code, int componentIndex)
		{
			sbyte digit;
			sbyte offset;
			sbyte rightDigit;
			sbyte leftDigit;
			byte retVal;

			switch (componentIndex)
			{
				case 0:
					leftDigit = (sbyte)code[0];
					rightDigit = (sbyte)code[1];
					digit = (sbyte)code[2];
					break;
				case 1:
					digit = (sbyte)code[0];
					leftDigit = (sbyte)code[1];
					rightDigit = (sbyte)code[2];
					break;
				case 2:
					rightDigit = (sbyte)code[0];
					digit = (sbyte)code[1];
					leftDigit = (sbyte)code[2];
					break;
				// Only indexes 0 to 2 decode; any other index yields 0.
				default:
					return 0;
			}

			offset = (sbyte)(rightDigit - 'A');
			digit -= (sbyte)'A';
			leftDigit -= (sbyte)'A';

			digit -= offset;
			leftDigit -= offset;

			if (digit < 0)
			{
				digit += 26;
			}
			if (leftDigit < 0)
			{
				leftDigit += 26;
			}

			// digit forms the high nibble after truncation to a byte. leftDigit is ORed in
			// unshifted, so values above 15 also set high bits.
			retVal = (byte)(((byte)(digit << 4)) | ((byte)leftDigit));

			return retVal;
		}
   }
}
