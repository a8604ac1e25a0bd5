using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using AdobeColorPicker;
using Velnefen.Filters.Controls;
using Xunit;

namespace Velnefen.Tests
{
    public class ColorBlendPickerTests
    {
        /// <summary>
        /// A picker with four stops (black 0, red 0.25, blue 0.75, white 1), listeners that count
        /// its events, and the mouse events a user's pointer would raise on it. The control is not
        /// subclassed: its constructor loads the arrow from the assembly of its own runtime type.
        /// </summary>
        sealed class User : IDisposable
        {
            public readonly ColorBlendPicker Picker = new ColorBlendPicker();
            public int ColorChanges, PositionChanges;

            public User()
            {
                Picker.W = 4;
                Picker.SetColor(0, Color.Black, 0);
                Picker.SetColor(1, Color.Red, 0.25f);
                Picker.SetColor(2, Color.Blue, 0.75f);
                Picker.SetColor(3, Color.White, 1);
                Picker.ColorChanged += (s, e) => ColorChanges++;
                Picker.PositionChanged += (s, e) => PositionChanges++;
            }

            void Raise(string name, int x, int y) =>
                typeof(Control).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(Picker, new object[] { new MouseEventArgs(MouseButtons.Left, 1, x, y, 0) });

            public void Down(int x, int y) => Raise("OnMouseDown", x, y);
            public void Move(int x, int y) => Raise("OnMouseMove", x, y);
            public void Up(int x, int y) => Raise("OnMouseUp", x, y);
            public void Click(int x, int y) { Down(x, y); Up(x, y); }
            public void Dispose() => Picker.Dispose();
        }

        // The default 392x56 control with the 10x18 arrow: an 18 pixel arrow strip on top, the
        // colour bar from y 18 to 38 with 20 pixel end swatches, and stop positions 0..1 spread
        // over x 20..372.
        const int ArrowY = 5, BarY = 28;
        static int X(float position) => (int)(20 + 352 * position);

        /// <summary>
        /// Once the colour dialog is up, hands it to answer, which should close it. A dialog the
        /// answer leaves open is closed half a second later, so a test fails instead of hanging.
        /// Dispose the timer after the click, before the reused dialog can show again.
        /// </summary>
        static Timer WhenDialogShows(Action<frmColorPicker> answer)
        {
            Timer timer = new Timer();
            timer.Interval = 20;
            int ticksSinceAnswer = -1;
            timer.Tick += (s, e) =>
            {
                foreach (Form form in Application.OpenForms)
                    if (form is frmColorPicker dialog && dialog.Visible)
                    {
                        if (ticksSinceAnswer < 0)
                        {
                            ticksSinceAnswer = 0;
                            answer(dialog);
                        }
                        else if (++ticksSinceAnswer == 25)
                            dialog.Close();
                        return;
                    }
            };
            timer.Start();
            return timer;
        }

        static void Type(frmColorPicker dialog, string field, int value)
        {
            ((NumericUpDown)dialog.Controls[field]).Value = value;
        }

        // The designer writes W only when it differs from its declared default, which must be the
        // count a new control starts with: 10 is left out and 2 is written.
        [Fact]
        public void TheDesignerWritesAnyWButTheStartingOne()
        {
            using (ColorBlendPicker picker = new ColorBlendPicker())
            {
                PropertyDescriptor w = TypeDescriptor.GetProperties(picker)["W"];
                Assert.False(w.ShouldSerializeValue(picker));
                picker.W = 2;
                Assert.True(w.ShouldSerializeValue(picker));
            }
        }

        [Fact]
        public void DraggingAStopMovesItAndRaisesPositionChanged()
        {
            using (User user = new User())
            {
                user.Down(X(0.25f), ArrowY);
                user.Move(X(0.5f), ArrowY);
                user.Up(X(0.5f), ArrowY);

                Assert.Equal(0.5f, user.Picker.GetPosition(1));
                Assert.Equal(Color.Red, user.Picker.GetColor(1));
                Assert.Equal(1, user.PositionChanges);
                Assert.Equal(0, user.ColorChanges);
            }
        }

        [Fact]
        public void DraggingPastANeighbourSwapsTheStopsSoPositionsStayAscending()
        {
            using (User user = new User())
            {
                user.Down(X(0.25f), ArrowY);
                user.Move(X(0.875f), ArrowY);

                Assert.Equal(Color.Blue, user.Picker.GetColor(1));
                Assert.Equal(0.75f, user.Picker.GetPosition(1));
                Assert.Equal(Color.Red, user.Picker.GetColor(2));
                Assert.Equal(0.875f, user.Picker.GetPosition(2));
                Assert.Equal(1, user.ColorChanges);
            }
        }

        [Fact]
        public void ClickingOffTheMarkersNudgesTheNearestStopOnePixelTowardsTheClick()
        {
            using (User user = new User())
            {
                user.Click(X(0.75f) + 30, 50);

                Assert.Equal((X(0.75f) + 1 - 20) / 352f, user.Picker.GetPosition(2), 4);
                Assert.Equal(0.25f, user.Picker.GetPosition(1));
                Assert.Equal(1, user.PositionChanges);
            }
        }

        [Fact]
        public void ClickingAStopsColourOpensTheDialogAndOkSetsTheNewColour()
        {
            using (User user = new User())
            {
                using (WhenDialogShows(dialog =>
                {
                    Type(dialog, "Green", 200);
                    ((Button)dialog.AcceptButton).PerformClick();
                }))
                    user.Click(X(0.25f), BarY);

                Assert.Equal(Color.FromArgb(255, 200, 0).ToArgb(), user.Picker.GetColor(1).ToArgb());
                Assert.Equal(1, user.ColorChanges);
            }
        }

        [Fact]
        public void TheReusedDialogShowsEachClickedStopsColour()
        {
            using (User user = new User())
            {
                using (WhenDialogShows(dialog => ((Button)dialog.AcceptButton).PerformClick()))
                    user.Click(10, BarY);
                using (WhenDialogShows(dialog =>
                {
                    Type(dialog, "Red", 100);
                    ((Button)dialog.AcceptButton).PerformClick();
                }))
                    user.Click(385, BarY);

                Assert.Equal(Color.Black.ToArgb(), user.Picker.GetColor(0).ToArgb());
                Assert.Equal(Color.FromArgb(100, 255, 255).ToArgb(), user.Picker.GetColor(3).ToArgb());
            }
        }

        [Fact]
        public void CancelKeepsTheStopsColour()
        {
            using (User user = new User())
            {
                using (WhenDialogShows(dialog =>
                {
                    Type(dialog, "Red", 100);
                    ((Button)dialog.CancelButton).PerformClick();
                }))
                    user.Click(X(0.75f), BarY);

                Assert.Equal(Color.Blue, user.Picker.GetColor(2));
                Assert.Equal(0, user.ColorChanges);
            }
        }
    }
}
