/*
 * Text record that keeps its content as a string, a culture and an encoding flag, and rebuilds the
 * NDEF payload from them on each Payload read. That payload is a status byte (bit 7 set for
 * UTF-16, low six bits giving the language code length), then the ASCII language code, then the
 * encoded text. The parsing constructor decodes this layout from the bytes the base class parsed;
 * the other constructors go through Init.
 */
using MauiLibraryNfc.St25Sdk.Utils;
using System.Globalization;
using System.IO;
using System.Text;

using System;
using System.Collections.Generic;

namespace MauiLibraryNfc.St25Sdk.Ndef
{
	class TextRecord : NDEFRecord
	{
		private string mText;
		private CultureInfo mLocale;
		private bool mUtf8;

		/// <summary>
		/// A locale that is this same instance is written with no language code, and a parsed
		/// record with a zero-length code is given this instance.
		/// </summary>
		private CultureInfo _Root = CultureInfo.CurrentCulture;
		private CultureInfo _Default = CultureInfo.DefaultThreadCurrentCulture ?? CultureInfo.CurrentCulture;
		public TextRecord() : base()
		{
			Init(string.Empty, _Default, true);
		}

		public TextRecord(string text) : base()
		{
			Init(text, _Default, true);
		}

		public TextRecord(string text, CultureInfo locale, bool utf8)
			: base()
		{
			Init(text, locale, utf8);
		}

		// Init high-level variables
		private void Init(string text, CultureInfo locale, bool utf8)
		{
			// The fields are set before SetSR because SetSR reads the rebuilt Payload; a null text
			// or locale throws ArgumentException.
			mUtf8 = true;
			if (text != null && locale != null)
			{
				Tnf = TNF_WELLKNOWN;
				Type = RTD_TEXT;
				mText = text;
				mLocale = locale;
				mUtf8 = utf8;
				SetSR();
			}
			else
            {
                throw new ArgumentException();
            }
		}
		public TextRecord(Stream inputStream) : base(inputStream)
		{
			mUtf8 = true;
			byte[] info = base.Payload;

			if (info == null)
			{
				throw new Exception("Invalid ndef data");
			}
			Tnf = TextRecord.TNF_WELLKNOWN;
			Type = TextRecord.RTD_TEXT;
			if (info.Length == 0)
			{
				throw new Exception("Invalid ndef data");
			}
			// Example: status 0x02 means UTF-8 with a two-byte language code in bytes 1 and 2. A
			// code length that reaches the end of the payload throws.
			int ltext = info[0] & 0x3F;
			if (ltext >= info.Length)
			{
				throw new Exception("Invalid ndef data");
			}
			if (ltext > 0)
			{
				String languageCode = System.Text.Encoding.ASCII.GetString(info, 1, ltext);
				mLocale = new CultureInfo(languageCode);
				mUtf8 = ((info[0] >> 7) == 0);
			}
			else
			{
				mLocale = _Root;
				mUtf8 = true;
			}
			String text;
			if (mUtf8)
			{
				// The UTF-8 branch decodes the whole payload and then drops ltext + 1 characters;
				// the UTF-16 branch decodes only the bytes after the code, so nothing is dropped.
				text = System.Text.Encoding.UTF8.GetString(info);
			}
			else
            {
                text = Encoding.Unicode.GetString(info, ltext + 1, info.Length - ltext - 1);
			}
			int ptr = mUtf8 ? ltext + 1 : 0;

			if (ptr < text.Length)
			{
				mText = text.Substring(ptr);
			}
			else
			{
				mText = string.Empty;
			}


			if (DBG_NDEF_RECORD)
			{
				DbgCheckNdefRecordContent(info);
			}
		}

		public string Text
		{
			get
			{
				return mText;
			}
			set
			{
				if (value == null) throw new ArgumentException();
				mText = value;
			}
		}

		public CultureInfo LanguageCode
		{
			get { return (mLocale);	}
		}

		public bool UTF
		{
			get{ return (mUtf8);}
		}

		// Override
		public override byte[] Payload
		{
			get
            {
                byte[] localeBytes = null;

                if (mText == null) return null;
                int localeLength;
                if (mLocale != _Root)
                {
                    // The language code is the culture's ToString() text in ASCII.
                    localeBytes = System.Text.Encoding.ASCII.GetBytes(mLocale.ToString());
                    localeLength = localeBytes.Length;
                }
                else
                {
                    localeLength = 0;
                }
                var textBytes = (mUtf8 ? System.Text.Encoding.UTF8 : System.Text.Encoding.Unicode).GetBytes(mText);
                var d = new List<byte>(1 + localeLength + textBytes.Length);
                // The status is 0x80 for UTF-16, plus the language code length.
                var status = (char)((mUtf8 ? 0 : (1 << 7)) + localeLength);
                d.Add((byte)status);

                if (mLocale != _Root)
                {
                    d.AddRange(localeBytes);
                }
                d.AddRange(textBytes);
                return d.ToArray();
            }
		}

		public override string ToString()
		{
			return ("Text Record:\n"
				+ "- Text : " + mText + "\n" );
		}
	}
}
