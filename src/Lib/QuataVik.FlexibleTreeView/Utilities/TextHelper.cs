#region Using

using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Text;
using System.Threading;
using System.Windows.Forms;

#endregion
namespace QuataVik.FlexibleTreeView
{
	// ========================================================
	//  Класс TextHelper
	// --------------------------------------------------------
	/// <summary>
	///   Хелпер для работы с текстом.
	///   Предоставляет методы для рисования текста, 
	///   измерения текста и переносов
	/// </summary>
	public static class TextHelper
	{
		#region Fields

		private static Bitmap sFakeBitmap;
		private static Bitmap sTestBitmap;
		private static int sTestWidth;

		// словарь структуру которого можно представить так (типы данных):
		// Словарь огромного размера, содержащий в качестве ключей
		// комбинации "шрифт + размер шрифта + флаг сглаживания"
		// И каждый ключ соответствует другому словарю (назовем второй словарь "словарем ширин")
		// второй словарь содержит в качестве ключей все возможные символы
		// соответствующие всем использованным Unicode-кодам,
		// а в качестве значений - длины италика этого символа
		private static Dictionary<string, Dictionary<char, int>> sItalicDict;

		// словарь структуру которого можно представить так (типы данных):
		// Словарь большого размера, содержащий в качестве ключей
		// все возможные комбинации "имя шрифта + стиль шрифта + размер шрифта + флаг сглаживания"
		// И каждый ключ соответствует другому словарю (назовем второй словарь "словарем размеров")
		// второй словарь содержит в качестве ключей номера текстовых строк
		// (см. sTextMeasuresNames),
		// а в качестве значений - размеры этого текста
		private static Dictionary<string, Dictionary<int, Size>> sTextMeasures;

		// словарь, сопоставляющий текстовым строкам их номера
		private static HybridDictionary sTextMeasuresNames;
		private static System.Threading.Timer sCleaner;

		#endregion

		static TextHelper()
		{
			// This 1x1 bitmap only supplies a Graphics for measuring when no control is painting.
			sFakeBitmap = new Bitmap(1, 1);

			sTestBitmap = new Bitmap(100, 1, PixelFormat.Format32bppArgb);
			// sTestWidth starts at the bitmap width of 100. After that it holds the last
			// EvalTextWidth result and is passed to the next CorrectDimension call.
			sTestWidth = sTestBitmap.Width;

			sItalicDict = new Dictionary<string, Dictionary<char, int>>();
			sTextMeasures = new Dictionary<string, Dictionary<int, Size>>();
			// Keys are case-sensitive (the false argument), so "A" and "a" get separate numbers
			// and separate measurements.
			sTextMeasuresNames = new HybridDictionary(20, false);
			// The first clear and each repeat come 600000 ms (10 minutes) apart. The callback runs
			// on a thread-pool thread, so every cache read and write has to be made under the same
			// locks. Keeping the timer in a static field stops it from being collected.
			sCleaner = new System.Threading.Timer(OnClean, null, 600000, 600000);
		}

		// очистка кэша
		private static void OnClean(object sender)
		{
			// Lock order is sTextMeasures, then sItalicDict. Any code that holds both must take
			// them in this order so it cannot deadlock against the timer callback.
			lock (sTextMeasures)
			{
				sTextMeasures.Clear();
				lock (sItalicDict)
				{
					sItalicDict.Clear();
				}
				// The text numbers must be cleared together with the size dictionaries. If only
				// they were cleared, new numbers starting again at 1 would pick up sizes cached
				// for other strings.
				sTextMeasuresNames.Clear();
			}
		}

		#region TextWrapper
		// часть TextHelper, ответственная за переносы

		#region [+] Converters
		// функции переводящие ContentAlignment
		// в StringAlignment-ы
		internal static StringAlignment ToHorzStringAlignment(ContentAlignment a)
		{
			// Center and values not listed fall through to Center.
			switch (a)
			{
				case ContentAlignment.TopLeft:
				case ContentAlignment.MiddleLeft:
				case ContentAlignment.BottomLeft:
					return StringAlignment.Near;
				case ContentAlignment.TopRight:
				case ContentAlignment.MiddleRight:
				case ContentAlignment.BottomRight:
					return StringAlignment.Far;
				default:
					return StringAlignment.Center;
			}
		}

		internal static StringAlignment ToVertStringAlignment(ContentAlignment a)
		{
			switch (a)
			{
				case ContentAlignment.TopLeft:
				case ContentAlignment.TopCenter:
				case ContentAlignment.TopRight:
					return StringAlignment.Near;
				case ContentAlignment.BottomLeft:
				case ContentAlignment.BottomCenter:
				case ContentAlignment.BottomRight:
					return StringAlignment.Far;
				default:
					return StringAlignment.Center;
			}
		}
		#endregion

		#region [+] TextHelper methods
		// функция разделяющая строку на отдельные слова
		// возвращает список слов
		internal static List<string> splitText(string pText)
		{
			// Each word after the first keeps its leading spaces, and trailing spaces are appended
			// to the last word. "ab cd" gives ["ab", " cd"], "a  b" gives ["a", "  b"], "ab  "
			// gives ["ab  "], "   " gives ["   "], and an empty string gives an empty list.
			// lastIsSpace is set after a non-space character.
			int len = pText.Length;
			int i;
			List<string> retValue = new List<string>();
			bool lastIsSpace = false;
			int start = 0;
			for (i = 0; i < len; i++)
			{
				if (pText[i] == ' ')
				{
					if (lastIsSpace)
					{
						retValue.Add(pText.Substring(start, i - start));
						start = i;
						lastIsSpace = false;
					}
				}
				else
				{
					lastIsSpace = true;
				}
			}
			if (lastIsSpace)
			{
				retValue.Add(pText.Substring(start, i - start));
			}
			else
			{
				if (start <= i - 1)
				{
					if (retValue.Count > 0)
					{
						retValue[retValue.Count - 1] += pText.Substring(start, i - start);
					}
					else
					{
						retValue.Add(pText.Substring(start, i - start));
					}
				}
			}
			return retValue;
		}

		// определяет позицию текста
		// согласно выравниванию
		// и ограничивает слишком большие размеры текста
		// т.е. если размер текста больше размера Bounds-a, то координата X ставится в левый край
		internal static int calcHorizOffset(StringAlignment horzAlign, DrawContext pContext, int pTextWidth)
		{
			int retValue;
			switch (horzAlign)
			{
				case StringAlignment.Near:
					return pContext.Bounds.X;
				case StringAlignment.Far:
					retValue = pContext.Bounds.Right - pTextWidth;
					break;
				default:
					// Example: with X 10 and width 100, 60 px of text gives 30 centred and 50 Far.
					// 140 px centred would give -10, which is raised to 10 so the start stays
					// visible.
					retValue = pContext.Bounds.X + (pContext.Bounds.Width - pTextWidth) / 2;
					break;
			}
			if (retValue < pContext.Bounds.X)
			{
				retValue = pContext.Bounds.X;
			}
			return retValue;
		}
		#endregion

		#endregion

		#region [+] TextMeasuring
		// часть TextHelper, касающаяся измерения текста
		#region Measure
		/// <summary>
		/// Вычисление размера под текст
		/// </summary>
		/// <param name="pText">Текст для вычисления</param>
		/// <param name="pContext"></param>
		/// <param name="pFont">Шрифт с которым будут выводиться</param>
		/// <param name="pOptions"></param>
		/// <returns>Размер необходимый для 1ой или многострочной подписи</returns>
		public static Size MeasureText(string pText, DrawContext pContext, Font pFont, eTextOptions pOptions)
		{
			if (pContext == null)
			{
				throw new ArgumentNullException(nameof(pContext));
			}
			if (pFont == null)
			{
				throw new ArgumentNullException(nameof(pFont));
			}
			if (string.IsNullOrEmpty(pText))
			{
				return Size.Empty;
			}

			// If MeasureHtml returns false, the text is measured as plain text.
			if ((pOptions & eTextOptions.SupportHtml) == eTextOptions.SupportHtml &&
			    HtmlTextHelper.MeasureHtml(pText, pContext, pFont, pOptions, out var retValue))
			{
				return retValue;
			}

			return MeasureOptimal(pText, pContext, pFont, pOptions);
		}

		/// <summary>
		/// Вычисление размера под текст
		/// </summary>
		/// <param name="pText">Текст для вычисления</param>
		/// <param name="pContext"></param>
		/// <param name="pFont">Шрифт с которым будут выводиться</param>
		/// <returns>Размер необходимый для 1ой или многострочной подписи</returns>
		public static Size MeasureText(string pText, DrawContext pContext, Font pFont)
		{
			Size retValue;

			if (pContext == null)
			{
				throw new ArgumentNullException(nameof(pContext));
			}
			if (pFont == null)
			{
				throw new ArgumentNullException(nameof(pFont));
			}
			if (string.IsNullOrEmpty(pText))
			{
				return Size.Empty;
			}

			using (ProtectDeviceContext lDeviceContext = new ProtectDeviceContext(pContext))
			{
				// pFont is passed as both the normal and the italic font, so the measuring font is
				// pFont itself and nothing new is created.
				MeasureText(pContext.Graphics, pText, pFont.Style, pFont, pFont, out var size, out var offset);
				size.Width += offset;
				retValue = size;
			}

			return retValue;
		}

		/// <summary>
		/// Вычисление размера под текст
		/// </summary>
		/// <param name="pText">Текст для вычисления</param>
		/// <param name="pTreeview"></param>
		/// <param name="pFont">Шрифт с которым будут выводиться</param>
		/// <returns>Размер необходимый для 1ой или многострочной подписи</returns>
		public static Size MeasureText(string pText, FlexibleTreeView pTreeview, Font pFont)
		{
			Size retValue;

			if (pTreeview == null)
			{
				throw new ArgumentNullException(nameof(pTreeview));
			}
			if (pFont == null)
			{
				throw new ArgumentNullException(nameof(pFont));
			}
			if (string.IsNullOrEmpty(pText))
			{
				return Size.Empty;
			}

			// A Graphics from the 1x1 bitmap lets a tree view measure text outside painting.
			using (Graphics lTestGraphics = Graphics.FromImage(sFakeBitmap))
			{
				using (ProtectDeviceContext lDeviceContext = new ProtectDeviceContext(lTestGraphics, pTreeview))
				{
					MeasureText(lTestGraphics, pText, pFont.Style, pFont, pFont, out var size, out var offset);
					size.Width += offset;
					retValue = size;
				}
			}
			return retValue;
		}

		internal static Size MeasureText(string pText, Font pFont)
		{
			Size retValue;

			using (Graphics graphics = Graphics.FromImage(sFakeBitmap))
			{
				MeasureText(graphics, pText, pFont.Style, pFont, pFont, out var size, out var offset);
				size.Width += offset;
				retValue = size;
			}

			return retValue;
		}

		// измерение текста с кэшированием результатов
		private static Size MeasureText(Graphics g, string pText, Font pFont)
		{
			int lTextId;
			Dictionary<int, Size> dict;
			Size retValue;

			// ключ - комбинация имени, размера и стиля шрифта,
			// а также флага сглаживания
			StringBuilder lBuilder = new StringBuilder(pFont.Name, 50);
			lBuilder.Append(string.Format("|{0}|{1}", pFont.Size, (int)pFont.Style));
			// ClearType grid-fit can change glyph widths, so it gets its own cache entry.
			if (g.TextRenderingHint == TextRenderingHint.ClearTypeGridFit)
			{
				lBuilder.Append('a');
			}

			lock (sTextMeasures)
			{
				// номер текста
				if (!sTextMeasuresNames.Contains(pText))
				{
					// Text numbers are global and shared by all font keys. They start at 1 and
					// grow with Count, and entries are only removed by OnClean, so a number never
					// points at two strings.
					lTextId = sTextMeasuresNames.Count + 1;
					sTextMeasuresNames.Add(pText, lTextId);
				}
				else
				{
					lTextId = (int)sTextMeasuresNames[pText];
				}

				// словарь размеров для шрифта
				if (!sTextMeasures.ContainsKey(lBuilder.ToString()))
				{
					dict = new Dictionary<int, Size>();
					sTextMeasures.Add(lBuilder.ToString(), dict);
				}
				else
				{
					dict = sTextMeasures[lBuilder.ToString()];
				}

				if (!dict.ContainsKey(lTextId))
				{
					// These flags match the ones DrawText uses, so the cached size fits what is
					// drawn. NoPrefix keeps '&' from being read as a mnemonic.
					retValue = TextRenderer.MeasureText(g, pText, pFont, Size.Empty,
						TextFormatFlags.NoClipping | TextFormatFlags.NoPrefix | TextFormatFlags.PreserveGraphicsTranslateTransform | TextFormatFlags.NoPadding);
					dict.Add(lTextId, retValue);
				}
				else
				{
					retValue = dict[lTextId];
				}
			}

			return retValue;
		}

		// измерение текста с учетом смещения италика
		internal static Size MeasureText(Graphics g, string pText, FontStyle pTextStyle, Font pFontNormal,
			Font pFontItalic)
		{
			MeasureText(g, pText, pTextStyle, pFontNormal, pFontItalic, out var retValue1, out var retValue2);
			retValue1.Width += retValue2;
			return retValue1;
		}

		internal static void MeasureText(Graphics g, string pText, FontStyle pTextStyle, Font pFontNormal,
			Font pFontItalic, out Size pTextSize, out int pItalicOffset)
		{
			if (string.IsNullOrEmpty(pText))
			{
				pTextSize = Size.Empty;
				pItalicOffset = 0;
				return;
			}

			Font lMeasureFont;

			if (pFontItalic != null)
			{
				lMeasureFont = pFontItalic;
			}
			else
			{
				// Styles are only added to pFontNormal's style, never removed. A new Font is
				// created only when the styles differ.
				lMeasureFont = (pTextStyle == pFontNormal.Style)
					? pFontNormal
					: new Font(pFontNormal, pTextStyle | pFontNormal.Style);
			}

			pTextSize = MeasureText(g, pText, lMeasureFont);

			// если текст неитальный
			//   напрочь забываем о смещении
			if ((pTextStyle & FontStyle.Italic) == 0)
			{
				pItalicOffset = 0;
			}
			else
			{
				// Only the last character is checked for italic overhang. Its offset is cached per
				// font, size and ClearType flag.
				char lLastChar = pText[pText.Length - 1];
				Dictionary<char, int> dict;
				// строка, которая представляет из себя комбинацию шрифта и его размера,
				// а также флага сглаживания, выступает ключом
				StringBuilder lBuilder = new StringBuilder(30);
				lBuilder.Append(lMeasureFont.GetHashCode());
				lBuilder.Append(lMeasureFont.Size.ToString());
				if (g.TextRenderingHint == TextRenderingHint.ClearTypeGridFit)
				{
					lBuilder.Append('a');
				}

				Monitor.Enter(sItalicDict);
				try
				{
					if (!sItalicDict.ContainsKey(lBuilder.ToString()))
					{
						// о - ничего нет, значит жизнь начинается с нуля
						// нужно создать внутренний словарь ширин
						dict = new Dictionary<char, int>();
						// и добавить его в словарь под определенным ключом
						sItalicDict.Add(lBuilder.ToString(), dict);
					}
					else
					{
						// если уже есть, то чуть проще
						// выбираем словарь ширин по ключу
						dict = sItalicDict[lBuilder.ToString()];
					}

					if (!dict.ContainsKey(lLastChar))
					{
						// закешируем нестандартную ширину итализированного сиимвола

						// get GridFit italic width
						var retValue1 = EvalTextWidth(lLastChar.ToString(), lMeasureFont);
						// get NonAlias standard width
						Font lMeasureFont2 = new Font(lMeasureFont, lMeasureFont.Style & ~FontStyle.Italic);
						int retValue2;
						try
						{
							retValue2 = TextRenderer.MeasureText(g, lLastChar.ToString(), lMeasureFont2, Size.Empty,
								TextFormatFlags.NoClipping | TextFormatFlags.NoPrefix | TextFormatFlags.PreserveGraphicsTranslateTransform | TextFormatFlags.NoPadding)
							.Width;
						}
						finally
						{
							lMeasureFont2.Dispose();
						}
						// The offset is the rendered italic width minus the TextRenderer width of
						// the upright glyph. For example, 9 - 7 gives 2, which the callers add to
						// the text width.
						pItalicOffset = retValue1 - retValue2;
						dict.Add(lLastChar, pItalicOffset);
					}
					else
					{
						pItalicOffset = dict[lLastChar];
					}
				}
				finally
				{
					Monitor.Exit(sItalicDict);
				}
			}

			// созданный здесь шрифт больше не нужен
			if (pFontItalic == null && !ReferenceEquals(lMeasureFont, pFontNormal))
			{
				// This test must match the creation condition above, so the caller's fonts are
				// never disposed.
				lMeasureFont.Dispose();
			}
		}
		#endregion

		#region Optimal calculation
		// Оптимальное вычисление размера текста
		private static Size MeasureOptimal(string pText, DrawContext pContext, Font pFont, eTextOptions pOptions)
		{
			if (string.IsNullOrEmpty(pText))
			{
				return Size.Empty;
			}

			// Если непереносимый текст - то считаем как обычно штатным способом
			if ((pOptions & eTextOptions.WrapText) == 0)
			{
				return MeasureText(pText, pContext, pFont);
			}

			// Иначе считаем переносы так же, как при рисовании, только без вывода

			eTextOptions TestOptions = pOptions | eTextOptions.MeasureOnly;
			// список Rectangle-ов строк
			List<Rectangle> rectBounds;
			// перенос слов
			// формирование прямоугольников под строки
			GetWrappedLines(pText, pContext, pFont, StringAlignment.Near, TestOptions, out rectBounds);

			// rectBounds is empty when Bounds has no height or no word has width, and the size is
			// then empty.
			int rectsCounter = rectBounds.Count;
			if (rectsCounter == 0)
			{
				return Size.Empty;
			}


			// инициализируем от левого верхнего угла Bounds-а
			var lMeasuredBounds = new Rectangle(pContext.Bounds.Location, Size.Empty);

			for (var i = 0; i < rectsCounter; i++)
			{
				var lCurrentRect = rectBounds[i];
				// двигаем левый верхний угол измеряемого прямоугольника
				if (lCurrentRect.X < lMeasuredBounds.X)
				{
					lMeasuredBounds.X = lCurrentRect.X;
				}
				if (lCurrentRect.Y < lMeasuredBounds.Y)
				{
					lMeasuredBounds.Y = lCurrentRect.Y;
				}

				// или двигаем его правый нижний угол
				if (lCurrentRect.Right > lMeasuredBounds.Right)
				{
					lMeasuredBounds.Width = (lCurrentRect.Right - lMeasuredBounds.X);
				}
				if (lCurrentRect.Bottom > lMeasuredBounds.Bottom)
				{
					lMeasuredBounds.Height = (lCurrentRect.Bottom - lMeasuredBounds.Y);
				}
			}

			// возвращаем размер
			return lMeasuredBounds.Size;
		}

		#endregion

		#region [+] DrawText methods
		/// <summary>
		/// Вывод текста по координате Location с определенным шрифтом и цветом
		/// </summary>
		/// <param name="pText">Текст</param>
		/// <param name="pContext"></param>
		/// <param name="pLocation">Location</param>
		/// <param name="pFont">Шрифт</param>
		/// <param name="pForeColor">Цвет</param>
		public static void DrawText(string pText, DrawContext pContext,
			Point pLocation, Font pFont, Color pForeColor)
		{
			DrawText(pText, pContext, pLocation, pFont, pForeColor, StringFormat.GenericTypographic,
				eTextOptions.None);
		}

		/// <summary>
		/// Вывод текста по координате Location с определенными шрифтом и цветом + некоторые опции
		/// </summary>
		/// <param name="pText">Текст</param>
		/// <param name="pContext"></param>
		/// <param name="pLocation">Location</param>
		/// <param name="pFont">Шрифт</param>
		/// <param name="pForeColor">Цвет</param>
		/// <param name="pFormat">Format strings</param>
		/// <param name="pOptions">Параметры вывода</param>
		public static void DrawText(string pText, DrawContext pContext,
			Point pLocation, Font pFont, Color pForeColor, StringFormat pFormat, eTextOptions pOptions)
		{
			if (pContext == null)
			{
				throw new ArgumentNullException(nameof(pContext));
			}

			// With a size of int.MaxValue the text never wraps or is clipped to a width. The
			// pushed bounds apply only to the inner call.
			Rectangle textBounds = new Rectangle(pLocation, new Size(int.MaxValue, int.MaxValue));

			pContext.PushBounds(ref textBounds);
			DrawText(pText, pContext, pFont, pForeColor, pFormat, pOptions);
			pContext.RestoreBounds();
		}

		/// <summary>
		/// Вывод текста в пределах определенных границ с определенными шрифтом и цветом 
		/// </summary>
		/// <param name="pText">Текст</param>
		/// <param name="pContext"></param>
		/// <param name="pTextBounds">Границы, в пределах которых будет выводиться текст</param>
		/// <param name="pFont">Шрифт</param>
		/// <param name="pForeColor">Цвет</param>
		public static void DrawText(string pText, DrawContext pContext,
			Rectangle pTextBounds, Font pFont, Color pForeColor)
		{
			DrawText(pText, pContext, pTextBounds, pFont, pForeColor, StringFormat.GenericTypographic,
				eTextOptions.None);
		}

		/// <summary>
		/// Вывод текста в пределах определенных границ с определенными шрифтом и цветом + некоторые опции
		/// </summary>
		/// <param name="pText">Текст</param>
		/// <param name="pContext"></param>
		/// <param name="pTextBounds">Границы, в пределах которых будет выводиться текст</param>
		/// <param name="pFont">Шрифт</param>
		/// <param name="pForeColor">Цвет</param>
		/// <param name="pFormat">Format strings</param>
		/// <param name="pOptions">Параметры вывода</param>
		public static void DrawText(string pText, DrawContext pContext,
			Rectangle pTextBounds, Font pFont, Color pForeColor, StringFormat pFormat,
			eTextOptions pOptions)
		{
			if (pContext == null)
			{
				throw new ArgumentNullException(nameof(pContext));
			}

			pContext.PushBounds(ref pTextBounds);
			DrawText(pText, pContext, pFont, pForeColor, pFormat, pOptions);
			pContext.RestoreBounds();
		}

		/// <summary>
		/// Вывод текста в полном контроле с графикой с определенными шрифтом и цветом
		/// </summary>
		/// <param name="pText">Текст</param>
		/// <param name="pContext"></param>
		/// <param name="pFont">Шрифт</param>
		/// <param name="pForeColor">Цвет</param>
		public static void DrawText(string pText, DrawContext pContext,
			Font pFont, Color pForeColor)
		{
			DrawText(pText, pContext, pFont, pForeColor, StringFormat.GenericTypographic, eTextOptions.None);
		}

		/// <summary>
		/// Вывод текста в полном контроле с графикой + определенными шрифтом, цветом и определенными параметрами
		/// </summary>
		/// <param name="pText">Текст</param>
		/// <param name="pContext"></param>
		/// <param name="pFont">Шрифт</param>
		/// <param name="pForeColor">Цвет</param>
		/// <param name="pFormat">Format strings</param>
		/// <param name="pOptions">Параметры вывода</param>
		public static void DrawText(string pText, DrawContext pContext,
			Font pFont, Color pForeColor, StringFormat pFormat, eTextOptions pOptions)
		{
			if (pFont == null)
			{
				throw new ArgumentNullException(nameof(pFont));
			}
			if (pContext == null)
			{
				throw new ArgumentNullException(nameof(pContext));
			}
			if (string.IsNullOrEmpty(pText))
			{
				return;
			}

			TextFormatFlags lFlags = GetTrimming(pFormat.Trimming);
			// With custom clipping set, the text is not clipped again to Bounds.
			if ((pContext.State & eDrawContextState.UseCustomClipping) != 0)
			{
				pOptions &= ~eTextOptions.ClipByBounds;
			}

			using (ProtectDeviceContext lDeviceContext = new ProtectDeviceContext(pContext))
			{
				// принудительное сглаживание текста
				if ((pOptions & eTextOptions.ForceAntiAlias) != 0)
				{
					lDeviceContext.SetTextAntialiased(true);
				}

				if ((pOptions & eTextOptions.SupportHtml) != 0)
				{
					// HtmlReset is kept only while the context is focused and not selected.
					if (!pContext.IsFocused || (pContext.State & eDrawContextState.Selected) != 0)
					{
						pOptions &= ~eTextOptions.HtmlReset;
					}
					// If DrawHtml returns false, the text is drawn as plain text.
					if (HtmlTextHelper.DrawHtml(pText, pContext, pFont, pFormat, pOptions))
					{
						return;
					}
				}

				if ((pOptions & eTextOptions.WrapText) == 0)
				{
					// непереносимый однострочный текст, обрезанный по границам
					TextFormatFlags lHorzFlags = GetHorzAlignment(pFormat.Alignment);
					if (lHorzFlags != TextFormatFlags.Default)
					{
						// выравнивание текста возможно, только если необходимая для размещения строки ширина
						// не превышает ширину поля вывода. В противном случае гарантированно ловим НЕправильное поведение.
						Size tSize = MeasureText(pText, pContext, pFont);
						// Text wider than Bounds is left-aligned so that its start stays visible.
						// Left alignment needs no measurement.
						if (tSize.Width > pContext.Bounds.Width)
						{
							lHorzFlags = TextFormatFlags.Default;
						}
					}
					TextRenderer.DrawText(pContext.Graphics, pText, pFont, pContext.Bounds,
						pForeColor, lFlags | lHorzFlags | (TextFormatFlags.NoPrefix
						| TextFormatFlags.PreserveGraphicsClipping
						| TextFormatFlags.PreserveGraphicsTranslateTransform | TextFormatFlags.NoPadding));
				}
				else
				{
					// переносимый текст вывести не сложно, нужно лишь определить формат и координаты
					// Location следующих элементов
					List<string> lWrappedText;
					List<Rectangle> lWrapBounds;

					// собственно получаем подготовленный для вывода на экран текст разложенный
					// с сформированными координатами прямоугольниками

					lWrappedText = GetWrappedLines(pText, pContext, pFont, pFormat.Alignment,
						pOptions | eTextOptions.ClipByBounds, out lWrapBounds);

					// посчитали сколько в нашем списке подготовленных для вывода
					// блоков текста
					int len = lWrappedText.Count;
					for (var i = 0; i < len; i++)
					{
						// и выводим - выводим без изысков - каждый блок - по тем координатам, которые
						// мы сформировали в GetWrappedLines(...)
						TextRenderer.DrawText(pContext.Graphics,
							lWrappedText[i], pFont, lWrapBounds[i], pForeColor, lFlags
							| (TextFormatFlags.NoPrefix | TextFormatFlags.PreserveGraphicsClipping
							| TextFormatFlags.PreserveGraphicsTranslateTransform | TextFormatFlags.NoPadding));
					}
				}
			}
		}

		internal static void DrawText_LineAlignment(String pText, DrawContext pContext, ref Rectangle pTextBounds,
			Font pFont, StringFormat pFormat, eTextOptions pOptions)
		{
			// ClipByBounds is added so that the measured height does not exceed what will be
			// drawn.
			Size lTextSize = MeasureText(pText, pContext, pFont, pOptions | eTextOptions.ClipByBounds);

			if (lTextSize.Width == 0)
			{
				// nothing should be done
				return;
			}
			if (lTextSize.Height < pTextBounds.Height)
			{
				switch (pFormat.LineAlignment)
				{
					case StringAlignment.Center:
						// Example: bounds height 40 and text height 13 give (40 - 13) / 2 = 13, so
						// Y moves down 13 and the height becomes 14.
						pTextBounds.Inflate(0, -((pTextBounds.Height - lTextSize.Height) / 2));
						break;
					case StringAlignment.Far:
						pTextBounds.Y = (pTextBounds.Bottom - lTextSize.Height);
						break;
				}
			}
			if (lTextSize.Width > pTextBounds.Width)
			{
				// This changes the passed StringFormat itself, so the caller sees Near afterwards.
				pFormat.Alignment = StringAlignment.Near;
			}
		}

		// определение формата вывода в зависимости от параметров текущего характера выравнивания
		private static TextFormatFlags GetHorzAlignment(StringAlignment horzAlign)
		{
			switch (horzAlign)
			{
				case StringAlignment.Center:
					return TextFormatFlags.HorizontalCenter;
				case StringAlignment.Far:
					return TextFormatFlags.Right;
				default:
					return TextFormatFlags.Default;
			}
		}

		internal static TextFormatFlags GetTrimming(StringTrimming trimming)
		{
			// Trimming modes without an ellipsis map to Default, which adds no trimming flag.
			switch (trimming)
			{
				case StringTrimming.EllipsisCharacter:
					return TextFormatFlags.EndEllipsis;
				case StringTrimming.EllipsisWord:
					return TextFormatFlags.WordEllipsis;
				case StringTrimming.EllipsisPath:
					return TextFormatFlags.PathEllipsis;
				default:
					return TextFormatFlags.Default;
			}
		}
		#endregion

		// вычисление реальной ширины итализированного текста
		#region [+] Italic Width
		// получить ширину ФИКТИВНОГО TextDrawFlags.NoClipping вывода выводя все в Bitmap -е
		internal static int EvalTextWidth(string pText, Font pFont)
		{
			int retValue;
			// The bitmap and sTestWidth are shared static state. The call from MeasureText runs
			// while sItalicDict is held.
			sTestBitmap.CorrectDimension(sTestWidth);

			using (Graphics lGraph = Graphics.FromImage(sTestBitmap))
			{
				TextRenderer.DrawText(lGraph, pText, pFont, Point.Empty, Color.Empty, Color.Red);

				sTestWidth = sTestBitmap.GetBlackPixelsInImageLimitation();
				retValue = sTestWidth;
			}

			return retValue;
		}

		#endregion

		#region [+] StringSplitHelper methods
		// разбиение текста на строки с расчетом прямоугольников под каждую строку
		internal static List<string> GetWrappedLines(string pText, DrawContext pContext, Font pFont,
			StringAlignment pHorzAlign, eTextOptions pOptions, out List<Rectangle> pWrappedBounds)
		{
			// The bounds list is created before the early return, so callers can always read its
			// Count. In MeasureOnly mode the returned line list is null.
			pWrappedBounds = new List<Rectangle>();

			int lineWidth = pContext.Bounds.Width;
			int lineHeight = pContext.Bounds.Height;
			var measureOnly = ((pOptions & eTextOptions.MeasureOnly) != 0);

			// whether we have something to draw
			if (lineHeight <= 0)
			{
				// Nothing fits in zero or negative height, so no lines or rectangles are produced.
				return measureOnly
					? null
					: new List<string>();
			}

			// at split text on separate words
			var ws = splitText(pText);
			var wsCount = ws.Count;

			// защита от отрицательных размеров
			if (pContext.Bounds.Width < 0)
			{
				pContext.Bounds.Width = 0;
			}
			if (pContext.Bounds.Height < 0)
			{
				pContext.Bounds.Height = 0;
			}

			// requested end Y (for glyph clipping)
			int yEnd = pContext.Bounds.Bottom;
			// single space/line height
			int lineSpaceHeight = pFont.Height;

			// word offset
			var wordOffset = 0;

			// current y coordinate
			int newYCoord;

			// prepared lines for drawing
			var lines = measureOnly
				? null
				: new List<string>();

			// really this is current "line" for drawing
			var currentTestLine = new StringBuilder((pText.Length / 3));

			// calc coordinate of first line - Y
			newYCoord = pContext.Bounds.Top;

			using (ProtectDeviceContext lDeviceContext = new ProtectDeviceContext(pContext))
			{
				for (var i = 0; i < wsCount; i++)
				{
					var lCutWord = ws[i];
					// measure word
					MeasureText(pContext.Graphics, lCutWord, pFont.Style, pFont, pFont, out var wordMetrics, out var italic);
					// hided space
					if (wordMetrics.Width != 0)
					{
						// Words that measure zero wide are skipped and never appended. The italic
						// offset is added so that a slanted last glyph is counted in the line
						// width.
						wordMetrics.Width += italic;
						// if previous words lenght + current word length more than bounds - new line
						if ((wordOffset + wordMetrics.Width > lineWidth) && (wordOffset > 0))
						{
							// The wordOffset > 0 test keeps a word wider than the line from
							// producing an empty line. That word is placed alone on its line and
							// runs past lineWidth.
							var horzOffset = calcHorizOffset(pHorzAlign, pContext, wordOffset);
							Rectangle lineBounds = new Rectangle(horzOffset, newYCoord, wordOffset, lineSpaceHeight);
							Boolean lEmpty;

							if ((pOptions & eTextOptions.ClipByBounds) != 0)
							{
								lineBounds.Intersect(pContext.Bounds);
								lEmpty = (lineBounds.Height <= 0);
								if (!lEmpty)
								{
									pWrappedBounds.Add(lineBounds);
								}
							}
							else
							{
								pWrappedBounds.Add(lineBounds);
								lEmpty = false;
							}

							// Text is added only when its rectangle was added, so lines[i] always
							// pairs with pWrappedBounds[i]. DrawText indexes both lists together
							// on that basis.
							if ((lEmpty == false) && (measureOnly == false))
							{
								lines.Add(currentTestLine.ToString());
							}

							newYCoord += lineSpaceHeight;
							wordOffset = 0;
							if ((pOptions & eTextOptions.ClipByBounds) != 0)
							{
								// wordOffset was reset just above, so after this break the final
								// flush below adds nothing.
								if (newYCoord > yEnd)
								{
									break;
								}
							}
							// starting word buffer with trimmed word copy
							currentTestLine.Length = 0;
							// A word that moves to a new line loses its leading spaces and is
							// measured again. Trim also drops trailing spaces, so " cd " starts
							// the line as "cd". The first word of the text is never trimmed.
							if (lCutWord[0] == ' ')
							{
								lCutWord = lCutWord.Trim();
								MeasureText(pContext.Graphics, lCutWord, pFont.Style, pFont, pFont, out wordMetrics, out italic);
								wordMetrics.Width += italic;
							}
						}
						// add word
						currentTestLine.Append(lCutWord);
						wordOffset += wordMetrics.Width;
					}
				}
				// This flushes the last, unfinished line. Its rectangle is intersected with Bounds
				// in both branches.
				if (wordOffset > 0)
				{
					var horzOffset = calcHorizOffset(pHorzAlign, pContext, wordOffset);
					Rectangle lineBounds = Rectangle.Intersect(new Rectangle(horzOffset, newYCoord, wordOffset, lineSpaceHeight),
						pContext.Bounds);
					Boolean lEmpty;

					if ((pOptions & eTextOptions.ClipByBounds) != 0)
					{
						lEmpty = (lineBounds.Height <= 0);
						if (!lEmpty)
						{
							pWrappedBounds.Add(lineBounds);
						}
					}
					else
					{
						pWrappedBounds.Add(lineBounds);
						lEmpty = false;
					}
					if ((lEmpty == false) && (measureOnly == false))
					{
						lines.Add(currentTestLine.ToString());
					}
				}
			}
			return lines;
		}
		#endregion
		#endregion
	}
}
