/*
 * Remaps each output pixel through a blend of identity and inversion in the circle centred on the
 * image whose radius is half the shorter side. Amount, held between -200 and 200 by its setter,
 * sets the blend as Amount/100; presets, Init and the string round trip all feed that one value.
 * Apply supersamples each pixel ten times, bilinearly samples the wrapped source position for
 * each, averages them, patches the centre pixel, then passes source and result to ApplyBrush.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace Velnefen
{
  public sealed class Kaleidoscope: Filter
  {
    private int amount;

    public override void Init()
    {
      Amount = 100;
    }

    public override string Name()
    {
      return "Kaleidoscope";
    }

    public override void Open(string file)
    {
      // int.Parse throws on non-numeric text; a parsed value outside -200..200 is dropped by the
      // setter, keeping the previous Amount.
      Amount = int.Parse(file);
    }

    public override string Save()
    {
      FilterIO io = new FilterIO();
      return io.SaveInt1(Amount);
    }

    public override int GetParamCount()
    {
      return 20;
    }

    public override void SetParam(int index)
    {
      // Maps index 0..19 to -150..135 in steps of 15, so index 10 gives 0; GetParamName uses the
      // same formula for its label.
      Amount = -150 + 15 * index;
    }

    public override string GetParamName(int index)
    {
      return "Amount = " + (-150 + 15 * index).ToString();
    }

    public Kaleidoscope()
    {
      Init();
    }

    /// <summary>
    /// Does not call Init, so an out-of-range argument leaves Amount at the field default 0.
    /// </summary>
    public Kaleidoscope(int amount)
    {
      Amount = amount;
    }

    public int Amount
    {
      get
      {
        return amount;
      }
      set
      {
        // Values outside -200..200 are ignored without error.
        if ((value >= -200) && (value <= 200))
        {
          amount = value;
        }
      }
    }

    public unsafe override Bitmap Apply(Bitmap srcImg)
    {
      int width = srcImg.Width;
      int height = srcImg.Height;
      float cx = width / 2.0f;
      float cy = height / 2.0f;
      // On the circle of radius r the factor f is 1 for every Amount, so pixels there map to
      // themselves.
      float r = Math.Min(cx, cy);
      float r2 = r * r;
      // Example at the default Amount 100: nexp is 1 and f = r2/d². On a 200x100 image r2 is 2500,
      // and a pixel 25 right of centre gets f = 4, sampling x = 25*4 + 100 = 200, which wraps to
      // 0.
      float nexp = (float)Amount / 100.0f;
      int AA = 3;
      // Ten sub-pixel offsets, all within [0,1): k=1 gives (0.3, 0.1) and k=4 gives (0.2, 0.4).
      int total = AA * AA + 1;
      PointF[] delta = new PointF[total];
      double fx1;
      double fy1;
      for (int k = 0; k < total; k++)
      {
        fx1 = (double)(k * AA) / total;
        fy1 = (double)k / total;
        fx1 = fx1 - (int)fx1;
        delta[k] = new PointF((float)fx1, (float)fy1);
      }
      Bitmap bmDest = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
      BitmapData dstData = bmDest.LockBits(
        new Rectangle(0, 0, width, height),
        ImageLockMode.ReadWrite,
        PixelFormat.Format24bppRgb
      );

      BitmapData srcData = srcImg.LockBits(
        new Rectangle(0, 0, width, height),
        ImageLockMode.ReadOnly,
        PixelFormat.Format24bppRgb
      );
      // Row padding; the source is locked as 24bpp at the same width as the 24bpp destination, so
      // this gap advances both pointers to the next row.
      int scanline = srcData.Stride - width * 3;

      byte* Bsrc = (byte*)srcData.Scan0.ToPointer();
      byte* Bsrc2 = Bsrc;
      byte* Bdst = (byte*)dstData.Scan0.ToPointer();

      for (int y1 = 0; y1 < height; y1++)
      {
        float rely = y1 - cy;
        for (int x1 = 0; x1 < width; x1++)
        {
          float R = 0;
          float G = 0;
          float B = 0;
          float relx = x1 - cx;
          foreach (PointF subpos2 in delta)
          {
            float dx1 = relx + subpos2.X;
            float dy1 = rely - subpos2.Y;
            float f = 1.0f * (1 - nexp) + r2 / (dx1 * dx1 + dy1 * dy1) * nexp;
            // Truncation, % and adding the size wrap out-of-range positions, e.g. -30 on a width
            // of 200 becomes 170.
            int x2 = (int)(dx1 * f + cx) % width;
            int y2 = (int)(dy1 * f + cy) % height;
            if (x2 < 0)
            {
              x2 = width + x2;
            }
            if (y2 < 0)
            {
              y2 = height + y2;
            }
            float fx, fy, f1x, f1y;
            // Bilinear weights come from the fractional part of the scaled offset.
            fx = dx1 * f - (float)Math.Floor((dx1) * f);
            fy = dy1 * f - (float)Math.Floor((dy1) * f);
            f1x = 1 - fx;
            f1y = 1 - fy;
            byte* p;
            float r0;
            float g0;
            float b0;
            float f00;
            f00 = r0 = g0 = b0 = 0.0f;
            p = Bsrc2 + y2 * srcData.Stride + 3 * x2;
            r0 += f1x * f1y * *(p + 2);
            g0 += f1x * f1y * *(p + 1);
            b0 += f1x * f1y * *(p + 0);
            f00 += f1x * f1y;
            // Neighbours past the right or bottom edge are skipped, and dividing by f00
            // renormalizes the weights that remain; f00 stays above zero since f1x and f1y are
            // both positive.
            if (x2 < width - 1)
            {
              p = Bsrc2 + y2 * srcData.Stride + 3 * x2 + 3;
              r0 += fx * f1y * *(p + 2);
              g0 += fx * f1y * *(p + 1);
              b0 += fx * f1y * *(p + 0);
              f00 += fx * f1y;
            }
            if (y2 < height - 1)
            {
              p = Bsrc2 + (y2 + 1) * srcData.Stride + 3 * x2;
              r0 += f1x * fy * *(p + 2);
              g0 += f1x * fy * *(p + 1);
              b0 += f1x * fy * *(p + 0);
              f00 += f1x * fy;
            }
            if (x2 < width - 1 && y2 < height - 1)
            {
              p = Bsrc2 + (y2 + 1) * srcData.Stride + 3 * x2 + 3;
              r0 += fx * fy * *(p + 2);
              g0 += fx * fy * *(p + 1);
              b0 += fx * fy * *(p + 0);
              f00 += fx * fy;
            }
            // Each sample adds its interpolated colour; the ten sums are divided by total and
            // truncated to bytes when written.
            R += r0 / f00;
            G += g0 / f00;
            B += b0 / f00;
          }
          (*(Bdst + 2)) = (byte)(R / total);
          (*(Bdst + 1)) = (byte)(G / total);
          (*(Bdst + 0)) = (byte)(B / total);
          Bdst += 3;
          Bsrc += 3;
        }
        Bdst += scanline;
        Bsrc += scanline;
      }
      // Both bitmaps are unlocked before GetPixel, SetPixel and ApplyBrush, since GDI+ rejects
      // pixel access on a locked bitmap.
      bmDest.UnlockBits(dstData);
      srcImg.UnlockBits(srcData);
      // Copies the left neighbour into the pixel where the mapping has no finite source: the
      // centre, or one row lower when both sides are odd, where the half-pixel sample lands.
      int yc = Math.Min(height - 1, height / 2 + (width & height & 1));
      bmDest.SetPixel(bmDest.Width / 2, yc,
        bmDest.GetPixel(Math.Max(0, bmDest.Width / 2 - 1), yc));

      return ApplyBrush(srcImg, bmDest);
    }
  }
}
