/*
 * Builds a fixed-size dialog whose three channel fields drive a preview swatch: a change to any
 * field runs rgb_ValueChanged, which repaints the swatch from PrimaryColor. The constructor must
 * build the controls before presetting the colour, because PrimaryColor's setter writes straight
 * into the fields.
 */
using System.Drawing;
using System.Windows.Forms;

namespace AdobeColorPicker
{
  /// <summary>
  /// A colour dialog: a swatch, red, green and blue fields, OK and Cancel. PrimaryColor reads
  /// and writes the three fields, so one instance can be preset and shown again and again.
  /// </summary>
  public class frmColorPicker : System.Windows.Forms.Form
  {
    private Panel swatch;
    private NumericUpDown red;
    private NumericUpDown green;
    private NumericUpDown blue;
    private Button ok;
    private Button cancel;

    public frmColorPicker(Color starting_color)
    {
      InitializeComponent();
      PrimaryColor = starting_color;
    }

    /// <summary>
    /// The colour is always opaque; any alpha given is dropped.
    /// </summary>
    public Color PrimaryColor
    {
      get { return Color.FromArgb((int)red.Value, (int)green.Value, (int)blue.Value); }
      set
      {
        // Each assignment can raise ValueChanged while the later fields still hold old values, so
        // only the last repaint shows the whole new colour.
        red.Value = value.R;
        green.Value = value.G;
        blue.Value = value.B;
      }
    }

    private void rgb_ValueChanged(object sender, System.EventArgs e)
    {
      swatch.BackColor = PrimaryColor;
    }

    private NumericUpDown NewField(string name, int top)
    {
      Label label = new Label();
      label.Text = name;
      label.Location = new Point(80, top + 2);
      label.Size = new Size(40, 20);
      Controls.Add(label);

      NumericUpDown field = new NumericUpDown();
      // The channel label doubles as the field's Name, so Controls["Green"] finds it.
      field.Name = name;
      // Minimum stays 0, matching a byte, so PrimaryColor's setter always fits.
      field.Maximum = 255;
      field.Location = new Point(120, top);
      field.Size = new Size(60, 20);
      // Inside this namespace EventHandler is the project's own delegate.
      field.ValueChanged += new System.EventHandler(this.rgb_ValueChanged);
      Controls.Add(field);
      return field;
    }

    private void InitializeComponent()
    {
      this.swatch = new Panel();
      this.swatch.BorderStyle = BorderStyle.FixedSingle;
      this.swatch.Location = new Point(12, 12);
      this.swatch.Size = new Size(56, 76);
      this.Controls.Add(this.swatch);

      this.red = NewField("Red", 12);
      this.green = NewField("Green", 40);
      this.blue = NewField("Blue", 68);

      this.ok = new Button();
      this.ok.Text = "OK";
      this.ok.DialogResult = DialogResult.OK;
      this.ok.Location = new Point(12, 100);
      this.ok.Size = new Size(80, 24);
      this.Controls.Add(this.ok);

      this.cancel = new Button();
      this.cancel.Text = "Cancel";
      this.cancel.DialogResult = DialogResult.Cancel;
      this.cancel.Location = new Point(100, 100);
      this.cancel.Size = new Size(80, 24);
      this.Controls.Add(this.cancel);

      this.AcceptButton = this.ok;
      this.CancelButton = this.cancel;
      this.ClientSize = new Size(192, 136);
      this.FormBorderStyle = FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.ShowInTaskbar = false;
      this.StartPosition = FormStartPosition.CenterParent;
      this.Name = "frmColorPicker";
      this.Text = "Color";
    }
  }
}
