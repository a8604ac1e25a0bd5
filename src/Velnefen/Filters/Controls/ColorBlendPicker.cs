/*
 * Provides a WinForms control for editing a color blend of up to 20 stops. Each stop is a color
 * plus a position from 0 to 1. Stop 0 and the last active stop are drawn as fixed square swatches
 * at the two ends. The stops between them are markers that can be dragged, nudged or recolored.
 * OnPaint and the mouse handlers all map a position to a pixel with the same formula. The handlers
 * share the trackMode and cx fields: MouseDown picks the marker that MouseMove drags, and MouseUp
 * clears it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using AdobeColorPicker;

namespace Velnefen.Filters.Controls
{
	public class ColorBlendPicker : System.Windows.Forms.Control
	{
		#region Events
		
		public event System.EventHandler ColorChanged;
		public event System.EventHandler PositionChanged;

		#endregion Events
		
		/// <summary>
		/// Fixes the size of the colors and positions arrays; W can use at most this many stops.
		/// </summary>
		private const int MAX_COUNT = 20;
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Number of active stops; only indexes below it are drawn or hit-tested.
		/// </summary>
		private int count = 10;
		/// <summary>
		/// Index of the stop most recently edited, exposed through CX.
		/// </summary>
		private int cx = 0;
		private Color[] colors = new Color[MAX_COUNT];
		public float[] positions = new float[MAX_COUNT];
		private Bitmap arrow;
		private Font font6 = new Font("Microsoft Sans Serif", 6.75f);
		/// <summary>
		/// Index of the marker being dragged, or -1 when no drag is in progress.
		/// </summary>
		private int trackMode = -1;
		private frmColorPicker dlg = new frmColorPicker(Color.Black);

		public ColorBlendPicker()
		{
			InitializeComponent();
			
			this.SetStyle(ControlStyles.UserPaint | ControlStyles.DoubleBuffer | 
				ControlStyles.AllPaintingInWmPaint | ControlStyles.ResizeRedraw, true);

			// Stops default to alternating white and light gray until SetColor replaces them.
			for(int i=0; i<MAX_COUNT; i++)
				colors[i] = ((i % 2) == 0) ? Color.White : Color.LightGray;

			System.Reflection.Assembly assembly = this.GetType().Assembly;
			arrow = new Bitmap(assembly.GetManifestResourceStream("Wordartist.Resources.Slider.arrow.bmp"));
			// Pure red pixels in the arrow bitmap become transparent, and the loop below repaints
			// black pixels in the system control color.
			arrow.MakeTransparent(Color.FromArgb(255,0,0));
				
			for(int px=0; px<arrow.Width; px++)
				for(int py=0; py<arrow.Height; py++)
				{
					Color pixel = arrow.GetPixel(px,py);
					if(pixel.R == 0 && pixel.G == 0 && pixel.B == 0)
						arrow.SetPixel(px,py,SystemColors.Control);
				}
		}

		[DefaultValue(10)]
		public int W
		{
			get{ return count; }
			// Values outside 1..MAX_COUNT are ignored and leave the count unchanged.
			set
			{
				if(value > 0 && value <= MAX_COUNT)
				{
					count = value;
					Invalidate();
				}
			}
		}

		public int CX{ get{ return cx; } }

		/// <summary>
		/// Out-of-range indexes are ignored; no repaint is requested, so the change appears on the
		/// next paint.
		/// </summary>
		public void SetColor(int index, Color color, float position)
		{
			if(index >= 0 && index < MAX_COUNT)
			{
				colors[index] = color;
				positions[index] = position;
			}
		}

		public Color GetColor(int index)
		{
			if(index >= 0 && index < MAX_COUNT)
				return colors[index];
			return Color.White;
		}

		public float GetPosition(int index)
		{
			if(index >= 0 && index < MAX_COUNT)
				return positions[index];
			return 0;
		}

		protected override void Dispose( bool disposing )
		{
			if(disposing)
			{
				if(arrow != null) arrow.Dispose();
				if(components != null) components.Dispose();
				font6.Dispose();
				dlg.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		private void InitializeComponent()
		{
			this.Name = "ColorBlendPicker";
			this.Size = new System.Drawing.Size(392, 56);
			this.SizeChanged += new System.EventHandler(this.ColorBlendPicker_SizeChanged);
			this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.ColorBlendPicker_MouseUp);
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ColorBlendPicker_MouseMove);
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ColorBlendPicker_MouseDown);
		}
		#endregion

		protected override void OnPaint(System.Windows.Forms.PaintEventArgs pe)
		{
			try
			{
				Graphics g = pe.Graphics;
				Rectangle r = this.ClientRectangle;
				float h = arrow.Height;
				float w = arrow.Width;
				float sx = 0;
				// sy is the bar height: the client height less an arrow strip above and a ruler
				// strip below. It is also the side of each end swatch. With an 8-pixel arrow and
				// the default 56-pixel height, sy is 40.
				float sy = r.Height - 2 * h;
				
				g.FillRectangle(Brushes.White, r.X, h + sy, r.Width-1, sy);

				SolidBrush brush = new SolidBrush(Color.White);
				brush.Color = colors[0];
				g.FillRectangle(brush, r.X, h, sy, sy);
				brush.Color = colors[count-1];
				g.FillRectangle(brush, r.Right - sy, h, sy, sy);

				Pen pen = new Pen(Color.FromArgb(127,157,185));

				g.DrawString("0", font6, Brushes.Black, r.X + 1, r.Bottom - h + 1);
				g.DrawString("100", font6, Brushes.Black, r.Right - MAX_COUNT, r.Bottom - h + 1);

				// Divides the ruler into 20 parts. Odd ticks are a quarter strip tall, even ticks
				// are half, and the middle tick is full height with a "50" label.
				for(int j=1; j<MAX_COUNT; j++)
				{
					sx = r.X + r.Width * j / MAX_COUNT;
					if (j%2 == 0)
					{
						if (j == 10)
						{
							g.DrawLine(Pens.Black, sx, r.Bottom - h, sx, r.Bottom);
							g.DrawString("50", font6, Brushes.Black, sx +1, r.Bottom - h + 1);
						}
						else
						{
							g.DrawLine(Pens.Black, sx, r.Bottom - h / 2, sx, r.Bottom);
						}
					}
					else
					{
						g.DrawLine(Pens.Black, sx, r.Bottom - h / 4, sx, r.Bottom);
					
					}
				}
				for(int i=1; i<count-1; i++)
				{
					// Maps a position onto the track between the end swatches. With width 392 and
					// sy 40, position 0.5 lands at 40 + 312 * 0.5 = 196.
					sx = r.X + sy + (r.Width - 2 * sy) * positions[i];
					brush.Color = colors[i];
					g.FillRectangle(brush, sx - 5, h, 10, sy);
					
					if(i>0 && i<count-1)
					{
						g.DrawImage(arrow, sx - w/2, r.Y, w, h);
						g.DrawLine(Pens.OrangeRed, sx, r.Bottom - h, sx, r.Bottom);
					}
				}

				g.DrawRectangle(pen, r.X, h, r.Width-1, sy);
				g.DrawRectangle(pen, r.X, h, r.Width-1, r.Height-h-1);
				
				pen.Dispose(); brush.Dispose();

			}catch{}
		}

		private void ColorBlendPicker_SizeChanged(object sender, System.EventArgs e)
		{
			Invalidate();
		}

		/// <summary>
		/// Returns the inner marker whose center is closest to eX, or -1 when eY is in the bar. On
		/// a tie the lower index wins because the comparison is strict.
		/// </summary>
		private int GetNearest(int eX, int eY)
		{
			Rectangle r = this.ClientRectangle;
			float h = arrow.Height;
			float w = arrow.Width;
			try
			{
				if(eY < h || eY > r.Bottom - h)
				{
					// With two stops there are no inner markers, and with three stops marker 1 is
					// the only candidate.
					if(count == 2) return -1;
					if(count == 3) return 1;

					float sx = 0;
					float sy = r.Height - 2 * h;
					int j = -1;
					int dx = 1000000;
					for(int i=1; i<count-1; i++)
					{
						sx = r.X + sy + (r.Width - 2 * sy) * positions[i];
						if(Math.Abs(sx-eX) < dx)
						{
							j = i;
							dx = (int)Math.Abs(sx - eX);
						}
					}
					return j;
				}
			}catch{}
			return -1;
		}

		/// <summary>
		/// Hit-tests only the arrow and ruler strips; a marker matches when eX is within half an
		/// arrow width of its center.
		/// </summary>
		private int GetIndex(int eX, int eY)
		{
			Rectangle r = this.ClientRectangle;
			float h = arrow.Height;
			float w = arrow.Width;
			try
			{
				if(eY < h || eY > r.Bottom - h)
				{
					float sx = 0;
					float sy = r.Height - 2 * h;
					for(int i=1; i<count-1; i++)
					{
						sx = r.X + sy + (r.Width - 2 * sy) * positions[i];
						if(eX >= sx - w/2 && eX <= sx + w/2)
							return i;
					}
				}
			}catch{}
			return -1;
		}

		private void ColorBlendPicker_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			Rectangle r = this.ClientRectangle;
			float h = arrow.Height;
			float w = arrow.Width;
			try
			{
				// After a drag, trackMode still holds the marker, so a release ends the drag and
				// does no click handling.
				if(trackMode == -1)
				{
					if(e.Y < h || e.Y > r.Bottom - h)
					{
						int i = GetNearest(e.X, e.Y);
						if(i != -1)
						{
							cx = i;
							float sy = r.Height - 2 * h;
							float ox = r.X + sy + (r.Width - 2 * sy) * positions[cx];
							float value = positions[cx];
							// Nudges the nearest marker one pixel toward the click; on a 312-pixel
							// track that changes the position by about 0.0032.
							if(e.X > ox)
								value = (ox + 1 - r.X - sy )/(r.Width - 2 * sy);
							else 
								value = (ox - 1 - r.X - sy )/(r.Width - 2 * sy);

							if(positions[cx] == value) return;

							positions[cx] = value;
							Invalidate();
							// The PositionChanged calls and the dialog's ColorChanged call have no
							// null check, so a listener must be attached before the user edits the
							// control.
							PositionChanged(this, new EventArgs());
						}
					}
					else	// the color bar
					{
						float sx = 0;
						float sy = r.Height - 2 * h;
						int i = -1;
						// The end swatches map to stops 0 and count-1; otherwise a marker matches
						// within 5 pixels of its center.
						if(e.X >= r.X && e.X <= r.X + sy)
							i = 0;
						else if(e.X >= r.Right - sy && e.X <= r.Right)
							i = count-1;
						else{
							for(int j=1; j<count-1; j++)
							{
								sx = r.X + sy + (r.Width - 2 * sy) * positions[j];
								if(e.X >= sx - 5 && e.X <= sx + 5)
								{
									i = j;
									break;
								}
							}
						}
						if(i >= 0 && i < count)
						{
							cx = i;
							dlg.PrimaryColor = colors[cx];
							try
							{
								if(dlg.ShowDialog() == DialogResult.OK)
								{
									colors[cx] = dlg.PrimaryColor;
									Invalidate();
									ColorChanged(this, new EventArgs());
								}
							}catch{}
						}
					}
				}
			}catch{}
			trackMode = -1;
			this.Capture = false;
		}

		private void ColorBlendPicker_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			Rectangle r = this.ClientRectangle;
			float h = arrow.Height;
			float w = arrow.Width;
			try
			{
				if(trackMode == -1)
				{
					int i = GetIndex(e.X, e.Y);
					if(i == -1)
						this.Cursor = Cursors.Default;
					else
						this.Cursor = Cursors.Hand;
				}
				else
				{
					// Only inner markers can be dragged, and moves outside the client width are
					// ignored.
					if(trackMode <=0 || trackMode >=count-1 || 
						e.X <= r.X || e.X >= r.Right)
						return;
					cx = trackMode;
					float sy = r.Height - 2 * h;
					// This is the inverse of the paint mapping, so the dragged marker follows the
					// cursor. Over the end swatches the value is clamped to 0..1.
					float value = Math.Max(0, Math.Min(1, (e.X - r.X - sy )/(r.Width - 2 * sy)));
					// Crossing a neighbor swaps the two colors and moves the drag to the
					// neighbor's index. This keeps the stops ordered by position. The check
					// against 1 and count-2 keeps the end stops out of the swap.
					if(cx > 1 && value < positions[cx-1])
					{
						Color c = colors[cx-1];
						colors[cx-1] = colors[cx];
						colors[cx] = c;
						positions[cx] = positions[cx-1];
						if(ColorChanged != null) ColorChanged(this, new EventArgs());
						trackMode --; cx --;
					}
					else if(cx < count-2 && value > positions[cx+1])
					{
						Color c = colors[cx+1];
						colors[cx+1] = colors[cx];
						colors[cx] = c;
						positions[cx] = positions[cx+1];
						if(ColorChanged != null) ColorChanged(this, new EventArgs());
						trackMode ++; cx ++;
					}

					if(positions[cx] == value) return;

					positions[cx] = value;
					Invalidate();
					PositionChanged(this, new EventArgs());
				}
			}catch{}
		}

		private void ColorBlendPicker_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Capturing the mouse lets MouseMove keep tracking the marker when the cursor leaves
			// the control.
			trackMode = GetIndex(e.X, e.Y);
			if(trackMode == -1)
			{
				this.Cursor = Cursors.Default;
			}
			else
			{
				this.Capture = true;
				this.Cursor = Cursors.Hand;
			}
		}
	}
}
