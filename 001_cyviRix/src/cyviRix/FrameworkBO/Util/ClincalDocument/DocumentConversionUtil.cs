/*
 * Decodes a base64 DICOM file and walks its data elements from just after the preamble and magic,
 * picking up the image size, sample layout, bit depth and transfer syntax until it reaches the
 * pixel data element. It then paints the first frame into a 24-bit bitmap and returns that bitmap
 * re-encoded as a base64 JPEG. Only elements that come before the pixel data affect the result,
 * because the walk stops there. Input it cannot handle raises an exception instead of giving a
 * partial image: no magic, compressed data, undefined lengths, another transfer syntax, or missing
 * or short image data.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;

namespace cyviRix.FrameworkBO.Util.ClincalDocument
{
    /// <summary>
    /// Converts documents between formats for attachments.
    /// </summary>
    public static class DocumentConversionUtil
    {
        /// <summary>
        /// These are the only two transfer syntax UIDs accepted; any other value read from the file
        /// meta group is rejected once the walk ends.
        /// </summary>
        const string ImplicitLittleEndian = "1.2.840.10008.1.2";
        const string ExplicitLittleEndian = "1.2.840.10008.1.2.1";

        /// <summary>
        /// The first frame of a DICOM file (base64) as a JPEG (base64). Uncompressed little-endian
        /// monochrome or RGB pixel data only; grey values are scaled from their minimum to maximum.
        /// </summary>
        public static string DicomToJpeg(string dicomBase64)
        {
            byte[] data = Convert.FromBase64String(dicomBase64);
            // The first 128 bytes are a preamble and are followed by the four ASCII bytes DICM; a
            // buffer under 132 bytes cannot hold both, so the length is checked before offsets 128
            // to 131 are read.
            if (data.Length < 132 || Encoding.ASCII.GetString(data, 128, 4) != "DICM")
            {
                throw new InvalidDataException("Not a DICOM file (no DICM preamble).");
            }

            // When the file leaves these elements out, the defaults mean one 8-bit grey sample per
            // pixel; pixelOffset stays -1 until the pixel data element is found, and that is how a
            // missing image is detected later.
            int rows = 0, columns = 0, bitsAllocated = 8, samplesPerPixel = 1, pixelOffset = -1, pixelLength = 0;
            // The meta group is read as explicit VR in any case, so this starting value only
            // matters until the transfer syntax element has been read.
            string transferSyntax = ExplicitLittleEndian;
            int pos = 132;
            // Each element needs at least its 8-byte tag, VR and short-length header; running off
            // the end ends the loop quietly, and the pixel data check below then reports the
            // missing image.
            while (pos + 8 <= data.Length)
            {
                ushort group = BitConverter.ToUInt16(data, pos);
                ushort element = BitConverter.ToUInt16(data, pos + 2);
                // Group 2 is always read as explicit VR, and later groups follow the syntax taken
                // from it, so the syntax element has to be read before the data set begins.
                bool explicitVr = group == 2 || transferSyntax != ImplicitLittleEndian;
                int length, header;
                if (explicitVr)
                {
                    string vr = Encoding.ASCII.GetString(data, pos + 4, 2);
                    // These VRs have 2 reserved bytes and then a 4-byte length, which makes a
                    // 12-byte header; the others keep a 2-byte length straight after the VR, which
                    // makes 8. Example: an explicit US element at pos 200 has its length at 206
                    // and its value at 208.
                    bool longLength = vr == "OB" || vr == "OW" || vr == "OF" || vr == "SQ" || vr == "UT" || vr == "UN";
                    length = longLength ? BitConverter.ToInt32(data, pos + 8) : BitConverter.ToUInt16(data, pos + 6);
                    header = longLength ? 12 : 8;
                }
                else
                {
                    // With implicit VR the tag is followed directly by a 4-byte length, and the
                    // value starts at pos + 8.
                    length = BitConverter.ToInt32(data, pos + 4);
                    header = 8;
                }
                int value = pos + header;
                if (group == 0x7FE0 && element == 0x0010)
                {
                    // Encapsulated pixel data is written with undefined length, which ToInt32
                    // reads as negative, so compressed images are rejected here.
                    if (length < 0)
                    {
                        throw new NotSupportedException("Compressed DICOM pixel data (transfer syntax " + transferSyntax + ") is not supported.");
                    }
                    pixelOffset = value;
                    pixelLength = length;
                    break;
                }
                // An element of undefined length cannot be skipped by its length, so the walk
                // stops here instead of misreading the bytes that follow.
                if (length < 0)
                {
                    throw new NotSupportedException("DICOM elements of undefined length are not supported.");
                }
                // UID values are padded to even length with a NUL or a space, and that padding is
                // stripped so the comparison with the constants matches.
                if (group == 2 && element == 0x0010) transferSyntax = Encoding.ASCII.GetString(data, value, length).TrimEnd('\0', ' ');
                // Only these five elements are kept, each read as an unsigned 16-bit number at the
                // value start; every other element is skipped by its length.
                if (group == 0x0028 && element == 0x0002) samplesPerPixel = BitConverter.ToUInt16(data, value);
                if (group == 0x0028 && element == 0x0010) rows = BitConverter.ToUInt16(data, value);
                if (group == 0x0028 && element == 0x0011) columns = BitConverter.ToUInt16(data, value);
                if (group == 0x0028 && element == 0x0100) bitsAllocated = BitConverter.ToUInt16(data, value);
                // Moves on to the next element; if a length points past the end of the buffer, the
                // loop condition ends the walk.
                pos = value + length;
            }

            // This check runs after the walk, once the syntax from the meta group is known; JPEG
            // and other compressed syntaxes stop here.
            if (transferSyntax != ImplicitLittleEndian && transferSyntax != ExplicitLittleEndian)
            {
                throw new NotSupportedException("DICOM transfer syntax " + transferSyntax + " is not supported.");
            }
            if (pixelOffset < 0 || rows == 0 || columns == 0)
            {
                throw new InvalidDataException("The DICOM file holds no image.");
            }

            // Example: 16 bits allocated gives 2 bytes per sample, so a 512 by 512 grey image
            // needs at least 524,288 bytes of pixel data.
            int bytesPerSample = bitsAllocated / 8;
            int pixels = rows * columns;
            // Only the first frame is drawn, so pixel data longer than one frame is accepted; only
            // data that is too short is rejected.
            if (pixelLength < pixels * samplesPerPixel * bytesPerSample)
            {
                throw new InvalidDataException("The DICOM pixel data is shorter than its rows and columns.");
            }

            // The bitmap is columns wide and rows high, and pixel i goes to column i % columns,
            // row i / columns; with 4 columns, i = 9 lands at x 1, y 2.
            using (var bitmap = new Bitmap(columns, rows, PixelFormat.Format24bppRgb))
            {
                // Three samples per pixel are read as interleaved R, G, B bytes.
                if (samplesPerPixel == 3)
                {
                    for (int i = 0; i < pixels; i++)
                    {
                        int p = pixelOffset + i * 3;
                        bitmap.SetPixel(i % columns, i / columns, Color.FromArgb(data[p], data[p + 1], data[p + 2]));
                    }
                }
                else
                {
                    // The first pass collects every sample along with the lowest and highest
                    // value; the second pass stretches that span linearly onto 0 to 255.
                    int min = int.MaxValue, max = int.MinValue;
                    var samples = new int[pixels];
                    for (int i = 0; i < pixels; i++)
                    {
                        int p = pixelOffset + i * bytesPerSample;
                        // Two-byte samples are read as unsigned; any other sample size reads a
                        // single byte.
                        samples[i] = bytesPerSample == 2 ? BitConverter.ToUInt16(data, p) : data[p];
                        min = Math.Min(min, samples[i]);
                        max = Math.Max(max, samples[i]);
                    }
                    // Max(1, ...) avoids dividing by zero on a flat image, which then comes out
                    // black. Example: min 100, max 1100, sample 600 gives 500 * 255 / 1000 = 127.
                    int range = Math.Max(1, max - min);
                    for (int i = 0; i < pixels; i++)
                    {
                        int grey = (samples[i] - min) * 255 / range;
                        bitmap.SetPixel(i % columns, i / columns, Color.FromArgb(grey, grey, grey));
                    }
                }

                // The image is encoded to JPEG in memory and returned as base64, the same form the
                // input arrived in.
                using (var stream = new MemoryStream())
                {
                    bitmap.Save(stream, ImageFormat.Jpeg);
                    return Convert.ToBase64String(stream.ToArray());
                }
            }
        }
    }
}
