/*
 * Checks four value converters by calling Convert directly, with invariant culture and no
 * parameter, outside any binding. Two return a bool for visibility, one returns an image source,
 * and one turns a multi-binding's values array into the period argument.
 */
using System.Globalization;
using SELRANEX.Net.Services.Klantbeeld;
using SELRANEX.Net.View.Converters;
using Xamarin.Forms;
using Xunit;

namespace SELRANEX.Tests.View
{
    /// <summary>
    /// The converters the pages bind through: visibility flips, the check box image and the
    /// argument of the year-overview command.
    /// </summary>
    public class ConverterTests
    {
        /// <summary>
        /// The null row shows that an unset nullable value counts as false, so the converter
        /// returns true for it.
        /// </summary>
        [Theory]
        [InlineData(true, false)]
        [InlineData(false, true)]
        [InlineData(null, true)]
        public void InverseBoolConverter_flips_the_flag_and_treats_missing_as_false(bool? value, bool expected)
        {
            Assert.Equal(expected, new InverseBoolConverter().Convert(value, typeof(bool), null, CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Empty text and null both count as no text, so both give false.
        /// </summary>
        [Theory]
        [InlineData("LRK 123", true)]
        [InlineData("", false)]
        [InlineData(null, false)]
        public void StringNotEmptyConverter_shows_only_text_that_is_there(string value, bool expected)
        {
            Assert.Equal(expected, new StringNotEmptyConverter().Convert(value, typeof(bool), null, CultureInfo.InvariantCulture));
        }

        [Fact]
        public void CheckBoxImageValueConverter_gives_the_checked_and_unchecked_item_different_images()
        {
            var converter = new CheckBoxImageValueConverter();

            // Each result is cast to FileImageSource, so the test fails with an invalid cast if
            // the converter returns another kind of ImageSource.
            var checkedImage = (FileImageSource)converter.Convert(true, typeof(ImageSource), null, CultureInfo.InvariantCulture);
            var uncheckedImage = (FileImageSource)converter.Convert(false, typeof(ImageSource), null, CultureInfo.InvariantCulture);

            // Only the two file names are compared, so the test does not check which image belongs
            // to which state.
            Assert.NotEqual(checkedImage.File, uncheckedImage.File);
        }

        [Fact]
        public void AfgenomenUrenKooPeriodeInfoConverter_builds_the_period_from_child_provider_and_year()
        {
            var converter = new AfgenomenUrenKooPeriodeInfoConverter();

            // The values array is read by position: the child's BSN, then the provider id, then
            // the year as an int.
            var info = (AfgenomenUrenKooPeriodeInfo)converter.Convert(new object[] { "123456782", "8765432109", 2021 }, typeof(object), null, CultureInfo.InvariantCulture);

            Assert.Equal("123456782", info.ChildBsn);
            Assert.Equal("8765432109", info.KooId);
            Assert.Equal(2021, info.Year);
            // While a binding is still unset there is no period to open.
            Assert.Null(converter.Convert(new object[] { "123456782", "8765432109", null }, typeof(object), null, CultureInfo.InvariantCulture));
        }
    }
}
