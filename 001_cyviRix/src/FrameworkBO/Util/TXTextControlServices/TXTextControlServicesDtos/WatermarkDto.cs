/*
 * Holds watermark settings. The constructor defaults give diagonal light-gray CONFIDENTIAL text in
 * 40-pixel Arial at alpha 128, with no date line.
 */
namespace FrameworkBO.Util.TXTextControlServices.TXTextControlServicesDtos
{
    using System.Drawing;

    public class WatermarkDto
    {
        public string WatermarkText { get; set; }
        public WatermarkOrientation Orientation { get; set; }
        public bool IncludeGeneratedDate { get; set; }
        public string GeneratedOnWatermarkText { get; set; }
        public FontDto Font { get; set; }
        public SolidBrushDto SolidBrush { get; set; }

        /// <summary>
        /// GeneratedOnWatermarkText ends in a space because the date is appended directly after it
        /// when IncludeGeneratedDate is true.
        /// </summary>
        public WatermarkDto()
        {
            WatermarkText = "CONFIDENTIAL";
            Orientation = WatermarkOrientation.Diagonal;
            IncludeGeneratedDate = false;
            GeneratedOnWatermarkText = "Generated on ";
            Font = new FontDto()
            {
                Name = "Arial",
                Size = 40.0f,
                Style = FontStyle.Regular,
                Unit = GraphicsUnit.Pixel
            };
            SolidBrush = new SolidBrushDto()
            {
                Alpha = 128,
                Color = Color.LightGray
            };
        }
    }
}
