/*
 * Builds countdown display settings from an XML node, keeping the defaults (count 3, 12-point
 * Arial, black, origin) for any missing child element. The instance owns the font and brush,
 * disposing each one it replaces, until Dispose releases them.
 */
using System;
using System.Xml;
using System.Drawing;

namespace CustomTyping
{
	class Countdown : IDisposable
	{
		int count = 3;
		Font font = new Font("Arial", 12F);
		float font_size = 12F;
		Brush font_color = new SolidBrush(Color.FromArgb(0, 0, 0));
		Point point = new Point(0, 0);

		public int Count { get { return count; } }
		public Font Font { get { return font; } }
		public Brush FontColor { get { return font_color; } }
		public Point Point { get { return point; } }

		public Countdown(XmlNode node)
		{
			XmlNode c = node.SelectSingleNode("count");
			if (c != null)
			{
				count = Convert.ToInt32(c.InnerText);
			}

			XmlNode f_s = node.SelectSingleNode("size");
			if (f_s != null)
			{
				font_size = Convert.ToSingle(f_s.InnerText);
			}

			// Size is read before this because it only takes effect here; without a font element
			// the default 12-point Arial stays.
			XmlNode f = node.SelectSingleNode("font");
			if (f != null)
			{
				font.Dispose();
				font = new Font(f.InnerText, font_size);
			}

			XmlNode f_c = node.SelectSingleNode("color");
			if (f_c != null)
			{
				// Expects "r,g,b", so "255,0,0" gives opaque red.
				string[] buf = f_c.InnerText.Split(',');
				font_color.Dispose();
				font_color = new SolidBrush(Color.FromArgb(
					Convert.ToInt16(buf[0]),
					Convert.ToInt16(buf[1]),
					Convert.ToInt16(buf[2])
				));
			}

			XmlNode p = node.SelectSingleNode("position");
			if (p != null)
			{
				// Only the vertical offset is configurable; X stays 0.
				point = new Point(0, Convert.ToInt16(p.InnerText));
			}
		}

		public void Dispose()
		{
			if (font != null) font.Dispose();
			if (font_color != null) font_color.Dispose();
		}
	}
}
