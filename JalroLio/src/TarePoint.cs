/*
 * Holds one table row pairing a level in litres with a reading, and raises PropertyChanged when
 * either changes. The level is kept as typed text and as a float, with a flag that tells a blank
 * cell apart from zero.
 */
using System.ComponentModel;
using System.Globalization;

using PrineraConsts;

namespace JalroLio
{
	public class TarePoint : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler? PropertyChanged;

		public byte number; // Zero based
		/// <summary>
		/// Cached text of the level, so the getter returns what was typed rather than a reformatted
		/// float.
		/// </summary>
		private string strLitrs = string.Empty;
		public float litrs;
		public ushort parrets;
		public ushort freq;
		public TypeValueTableTare typeValueTableTare;
		public bool IsEmptyLevel;
		public string Number => (number + 1).ToString();
		public string CurrentLevel //текущее значение уровня
		{
			get
			{
				if (IsEmptyLevel && litrs == 0)
				{
					strLitrs = string.Empty;
				}
				else if (string.IsNullOrEmpty(strLitrs))
				{
					strLitrs = litrs.ToString(CultureInfo.CurrentCulture);
				}
				return strLitrs;
			}
			// Blank input marks the level empty at zero, and parseable text sets the float.
			// Unparseable text is dropped: "abc" while litrs is 2.5 restores "2.5". Events fire
			// only when the flag or number changes.
			set
			{
				if (string.IsNullOrEmpty(value))
				{
					strLitrs = value;
					if (litrs != 0.0 || !IsEmptyLevel)
					{
						IsEmptyLevel = true;
						litrs = 0;
						PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CurrentLevel)));
					}
				}
				else if (float.TryParse(value, NumberStyles.Float, CultureInfo.CurrentCulture, out float resultValueTableTare))
				{
					strLitrs = value;
					if (litrs != resultValueTableTare || IsEmptyLevel)
					{
						IsEmptyLevel = false;
						litrs = resultValueTableTare;
						PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CurrentLevel)));
					}
				}
				else if (IsEmptyLevel && litrs == 0)
				{
					strLitrs = string.Empty;
				}
				else
				{
					strLitrs = litrs.ToString(CultureInfo.CurrentCulture);
				}
			}
		}
		/// <summary>
		/// Uses freq for Frequency tables and parrets for every other type.
		/// </summary>
		public ushort Value
		{
			get
			{
				if (typeValueTableTare != TypeValueTableTare.Frequency)
					return parrets;
				return freq;
			}
			set
			{
				if (typeValueTableTare == TypeValueTableTare.Frequency)
				{
					if (freq != value)
					{
						freq = value;
						PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Value)));
					}
				}
				else if (parrets != value)
				{
					parrets = value;
					PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Value)));
				}
			}
		}

		/// <summary>
		/// Litres with two decimals, a tab, then the active reading.
		/// </summary>
		public override string ToString() =>
			litrs.ToString("f2") + "\t" +
			(typeValueTableTare == TypeValueTableTare.Frequency ? freq.ToString() : parrets.ToString());
	}
}
