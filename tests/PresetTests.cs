/*
 * Lists the preset names of many filters and asserts that doing so leaves each filter's state as
 * it was. The state is compared through the Save string, or through the property values for
 * TileReflection, Swirl and Twist. It also checks three preset names by index.
 */
using Xunit;

namespace Velnefen.Tests
{
    public class PresetTests
    {
        // Listing the preset names, as a menu does, names each preset and leaves the filter's
        // settings as they were.
        [Fact]
        public void ListingThePresetNamesKeepsEachFiltersSettings()
        {
            Filter[] filters = { new Sepia(), new Bulge(), new Outline(), new Redgreenblue(), new Hue(), new Jitter(),
                new TimeWarp(), new Kaleidoscope(), new CurledPage(), new Threshold(), new SpinBlur(), new MotionBlur(),
                new Dithering(0) };
            foreach (Filter filter in filters)
            {
                string saved = filter.Save();
                // Each index from 0 up to GetParamCount is read, as a menu would read them,
                // between the two Save calls.
                for (int i = 0; i < filter.GetParamCount(); i++)
                    filter.GetParamName(i);
                Assert.Equal(saved, filter.Save());
            }
            TileReflection tile = new TileReflection();
            Swirl swirl = new Swirl();
            Twist twist = new Twist();
            int angle = tile.Angle, degree = swirl.Degree, amount = twist.Amount;
            Assert.Equal("Angle = 45, Size = 95", tile.GetParamName(18));
            swirl.GetParamName(19);
            twist.GetParamName(19);

            Assert.Equal(new[] { angle, degree, amount }, new[] { tile.Angle, swirl.Degree, twist.Amount });
            // filters[3] is the Redgreenblue and filters[12] is the Dithering built above.
            Assert.Equal("Red = 0, Green = -50, Blue = 0", filters[3].GetParamName(9));
            Assert.Equal("Burkes Dithering", filters[12].GetParamName(1));
        }
    }
}
