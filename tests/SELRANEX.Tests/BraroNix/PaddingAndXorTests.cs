/*
 * Tests two byte helpers that need no device: the padding codec, which appends a 0x80 marker and
 * zeros up to a length and strips them again, and the XOR extension, which masks an array in
 * place.
 */
using System;
using BraroNix.PinServer;
using Xunit;
using PaddingEncoding = BraroNix.Security.Encoding;

namespace SELRANEX.Tests.BraroNix
{
    public class PaddingAndXorTests
    {
        [Fact]
        public void Padding_fills_to_the_length_and_gives_back_the_data_with_its_trailing_zeros()
        {
            var data = new byte[] { 7, 0, 0 };
            var padded = PaddingEncoding.EncodeByteArrayWithPadding(data, 8);

            Assert.Equal(new byte[] { 7, 0, 0, 0x80, 0, 0, 0, 0 }, padded);
            // Decoding removes only the zeros after the marker and the marker itself, so the
            // data's own trailing zeros survive.
            Assert.Equal(data, PaddingEncoding.DecodeByteArrayWithPadding(padded));
            Assert.Empty(PaddingEncoding.DecodeByteArrayWithPadding(PaddingEncoding.EncodeByteArrayWithPadding(new byte[0], 4)));
            // Four bytes can't be padded to four, as the marker needs at least one byte of room.
            Assert.Throws<ArgumentException>(() => PaddingEncoding.EncodeByteArrayWithPadding(new byte[4], 4));
        }

        [Fact]
        public void Xor_changes_the_first_array_in_place_and_needs_a_mask_as_long()
        {
            var value = new byte[] { 0b1010, 0b1111 };
            var result = value.ApplyXor(new byte[] { 0b0110, 0b1111, 0xFF });

            Assert.Same(value, result);
            // 1010 xor 0110 gives 1100 and 1111 xor 1111 gives 0; the mask's third byte is
            // ignored.
            Assert.Equal(new byte[] { 0b1100, 0 }, value);
            Assert.Throws<ArgumentException>(() => new byte[3].ApplyXor(new byte[2]));
        }
    }
}
