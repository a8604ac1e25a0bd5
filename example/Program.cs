/*
 * Runs one library filter from the command line, or opens a window with a ColorBlendPicker. In
 * filter mode, the filter is found by its type name and the input is redrawn into a fresh 24bpp
 * RGB bitmap. An optional number then picks a preset or a parameter, and the result is saved as
 * PNG before the filter's name is printed. The exit code is 0 on success, 1 for an unknown filter
 * or unreadable input, and 2 for a wrong argument count.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using Velnefen;
using Velnefen.Filters.Controls;

// A short example of the library: applies one filter to an image, or shows a ColorBlendPicker.
static class Program
{
    /// <summary>
    /// Windows Forms needs a single-threaded apartment for the picker window.
    /// </summary>
    [STAThread]
    static int Main(string[] args)
    {
        if (args.Length == 1 && args[0] == "--picker")
            return Picker();
        if (args.Length < 3 || args.Length > 4)
        {
            Console.Error.WriteLine("usage: Example <FilterName> <input image> <output.png> [n] | --picker");
            return 2;
        }

        // The name is looked up in the library's assembly under the Velnefen namespace, so "Sepia"
        // finds Velnefen.Sepia. Only a concrete Filter subclass with a parameterless constructor
        // passes the check, because Activator.CreateInstance needs that constructor.
        Type type = typeof(Filter).Assembly.GetType("Velnefen." + args[0]);
        if (type == null || type.IsAbstract || !typeof(Filter).IsAssignableFrom(type) || type.GetConstructor(Type.EmptyTypes) == null)
        {
            Console.Error.WriteLine(args[0] + " is not a filter of the library");
            return 1;
        }
        Filter filter = (Filter)Activator.CreateInstance(type);

        Bitmap src;
        try
        {
            using (Bitmap input = new Bitmap(args[1]))
            {
                // Redrawing into a new 24bpp bitmap gives every filter the same pixel format. It
                // also lets the using block dispose the bitmap that was read from the file.
                src = new Bitmap(input.Width, input.Height, PixelFormat.Format24bppRgb);
                using (Graphics g = Graphics.FromImage(src))
                    g.DrawImage(input, 0, 0, input.Width, input.Height);
            }
        }
        catch (Exception e)
        {
            Console.Error.WriteLine("cannot read " + args[1] + ": " + e.Message);
            return 1;
        }

        if (args.Length == 4)
        {
            int n = int.Parse(args[3]);
            // For a filter with presets, n picks one through Open; otherwise n goes to SetParam.
            if (filter.PresetCount() > 0)
                filter.Open(n);
            else
                filter.SetParam(n);
        }
        Bitmap result = filter.Apply(src);
        result.Save(args[2], ImageFormat.Png);
        Console.WriteLine(filter.Name());
        return 0;
    }

    static int Picker()
    {
        Form form = new Form { Text = "ColorBlendPicker", ClientSize = new Size(420, 80) };
        // W is 3, so the picker has three stops: red at 0, lime at 0.5 and blue at 1.
        ColorBlendPicker picker = new ColorBlendPicker { Dock = DockStyle.Fill, W = 3 };
        picker.SetColor(0, Color.Red, 0f);
        picker.SetColor(1, Color.Lime, 0.5f);
        picker.SetColor(2, Color.Blue, 1f);
        // The handler runs on every colour or position change and prints each stop as an HTML
        // colour and its position with two decimals.
        EventHandler print = (sender, e) =>
        {
            for (int i = 0; i < picker.W; i++)
                Console.Write("{0} {1:0.00}  ", ColorTranslator.ToHtml(picker.GetColor(i)), picker.GetPosition(i));
            Console.WriteLine();
        };
        picker.ColorChanged += print;
        picker.PositionChanged += print;
        form.Controls.Add(picker);
        Application.Run(form);
        return 0;
    }
}
