/*
 * Converts an image to two tones with one of four dithering algorithms chosen by method (-1
 * ordered, 0 Floyd-Steinberg, 1 Burkes, 2 Stucki). It then recolours the black and white result to
 * Color1 and Color2 and passes it with the source to ApplyBrush. Open reads the method and both
 * colours in that order. While method is -1 the filter offers no parameters; otherwise indices 0
 * to 2 switch between the three error-diffusion methods.
 */
using System;
using System.Drawing;

namespace Velnefen
{
  // Dithering from std classes, plus colored result
  public class Dithering: Filter
  {
    public override void Init()
    {
      Color1 = Color.Black;
      Color2 = Color.White;
    }

    public override string Name()
    {
      // Values other than -1 through 2 fall through to the generic "Error Diffusion" name.
      if (method == -1)
      {
        return "Ordered Dithering";
      }
      if (method == 0)
      {
        return "Floyd-Steinberg Dithering";
      }
      if (method == 1)
      {
        return "Burkes Dithering";
      }
      if (method == 2)
      {
        return "Stucki Dithering";
      }
      return "Error Diffusion";
    }

    public override void Open(string file)
    {
      string[] fileStr = FilterIO.Split(file);
      Method = int.Parse(fileStr[0]);
      Color1 = FilterIO.StringToColor(fileStr[1]);
      Color2 = FilterIO.StringToColor(fileStr[2]);
    }

    public override string Save()
    {
      FilterIO io = new FilterIO();
      return io.SaveInt1Color2(Method, Color1, Color2);
    }

    public override int GetParamCount()
    {
      if (method == -1)
      {
        return 0;
      }
      return 3;
    }

    /// <summary>
    /// With ordered dithering the index is ignored, so a filter in that mode cannot be switched to
    /// error diffusion through SetParam.
    /// </summary>
    public override void SetParam(int index)
    {
      if (method == -1)
      {
        return;
      }
      Method = index;
    }

    public override string GetParamName(int index)
    {
      // Names the method that SetParam would choose, and leaves this filter's method as it is.
      return (method == -1) ? Name() : new Dithering(index).Name();
    }

    /// <summary>
    /// Being the default, -1 makes the parameterless constructor give ordered dithering.
    /// </summary>
    private int method = -1; // Ordered Dithering

    public Dithering()
    {
      Init();
    }

    /// <summary>
    /// Init runs first so the colours start as black and white before the method is set.
    /// </summary>
    public Dithering(int method)
    {
      Init();
      Method = method;
    }

    public Dithering(int method, Color color1, Color color2)
    {
      Init();
      Method = method;
      Color1 = color1;
      Color2 = color2;
    }


    public int Method
    {
      get
      {
        return method;
      }
      set
      {
        method = value;
      }
    }

    public Color Color1
    {
      get
      {
        return color1;
      }
      set
      {
        color1 = value;
      }
    }

    public Color Color2
    {
      get
      {
        return color2;
      }
      set
      {
        color2 = value;
      }
    }

    public override Bitmap Apply(Bitmap srcImg)
    {
      Bitmap ndImg = null;
      if (method == -1)
      {
        OrderedDithering od = new OrderedDithering();
        ndImg = od.Apply(srcImg);
        od.Dispose();
        od = null;
      }
      else if (method == 0)
      {
        FloydSteinbergDithering od = new FloydSteinbergDithering();
        ndImg = od.Apply(srcImg);
        od.Dispose();
        od = null;
      }
      else if (method == 1)
      {
        BurkesDithering od = new BurkesDithering();
        ndImg = od.Apply(srcImg);
        od.Dispose();
        od = null;
      }
      else if (method == 2)
      {
        StuckiDithering od = new StuckiDithering();
        ndImg = od.Apply(srcImg);
        od.Dispose();
        od = null;
      }
      // A replacement pass runs only for a Color1 that is not black in RGB, and alpha is not
      // compared. The intermediate bitmap is disposed once its replacement exists.
      if ((color1.R != 0) || (color1.G != 0) || (color1.B != 0))
      {
        ReplaceColor rc = new ReplaceColor(Color.Black, color1, 1);
        Bitmap replaced = rc.Apply(ndImg);
        rc.Dispose();
        rc = null;
        ndImg.Dispose();
        ndImg = replaced;
      }
      // Likewise skipped when Color2 is (255,255,255), whatever its alpha.
      if ((color2.R != 255) || (color2.G != 255) || (color2.B != 255))
      {
        ReplaceColor rc = new ReplaceColor(Color.White, color2, 1);
        Bitmap replaced = rc.Apply(ndImg);
        rc.Dispose();
        rc = null;
        ndImg.Dispose();
        ndImg = replaced;
      }
      return ApplyBrush(srcImg, ndImg);
    }
  }
}
