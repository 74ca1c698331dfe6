/*
 * Reads one <sentence> element's optional children into a drawable label: text, font, colours,
 * position and a selection index. A missing child keeps the field's default. A present one
 * replaces the default, disposing the default GDI+ object first. The Sentence owns its font and
 * brushes and releases them in Dispose, so objects taken through the properties are valid only
 * until then.
 */
using System;
using System.Xml;
using System.Drawing;

namespace CustomTyping
{
	/* 画面に表示する文(<sentence>ノード1つ分) */
	class Sentence : IDisposable
	{
		int index = -1; /* インデックスが無い文は選択されないラベル */
		string text = "";
		Font font = new Font("Arial", 12F);
		float font_size = 12F;
		Brush font_color = new SolidBrush(Color.FromArgb(0, 0, 0));
		Brush select_font_color = new SolidBrush(Color.FromArgb(255, 0, 0));
		Point point = new Point(0, 0);

		public int Index { get { return index; } }
		public string Text { get { return text; } }
		public Font Font { get { return font; } }
		public Brush FontColor { get { return font_color; } }
		public Brush SelectFontColor { get { return select_font_color; } }
		public Point Point { get { return point; } }

		public Sentence(XmlNode node)
		{
			XmlNode i = node.SelectSingleNode("index");
			if (i != null) index = Convert.ToInt32(i.InnerText);

			XmlNode t = node.SelectSingleNode("text");
			if (t != null) text = t.InnerText;

			XmlNode f_s = node.SelectSingleNode("size");
			// Size is read before font because the font is built with it. Without a <font> child,
			// the Arial 12 default stays, whatever <size> says.
			if (f_s != null) font_size = Convert.ToSingle(f_s.InnerText);

			XmlNode f = node.SelectSingleNode("font");
			if (f != null)
			{
				font.Dispose();
				font = new Font(f.InnerText, font_size);
			}

			XmlNode f_c = node.SelectSingleNode("color");
			if (f_c != null)
			{
				font_color.Dispose();
				font_color = ReadColor(f_c);
			}

			XmlNode s_c = node.SelectSingleNode("select_color");
			if (s_c != null)
			{
				select_font_color.Dispose();
				select_font_color = ReadColor(s_c);
			}

			XmlNode p = node.SelectSingleNode("position");
			if (p != null)
			{
				// "x,y"
				string[] buf = p.InnerText.Split(',');
				// Fewer than two comma parts, or non-numeric text, throws out of the constructor.
				point = new Point(Convert.ToInt32(buf[0]), Convert.ToInt32(buf[1]));
			}
		}

		// "r,g,b"
		static Brush ReadColor(XmlNode node)
		{
			string[] buf = node.InnerText.Split(',');
			// Each part must be 0 to 255 or Color.FromArgb throws; "255,0,0" gives red.
			return new SolidBrush(Color.FromArgb(
				Convert.ToInt16(buf[0]),
				Convert.ToInt16(buf[1]),
				Convert.ToInt16(buf[2])
			));
		}

		public void Dispose()
		{
			if (font != null) font.Dispose();
			if (font_color != null) font_color.Dispose();
			if (select_font_color != null) select_font_color.Dispose();
		}
	}
}
