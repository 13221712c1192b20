/*
 * Describes a text watermark with its font and brush. The constructor gives every property a
 * default, so a new instance is usable as is: diagonal light gray text at alpha 128 in 40-pixel
 * regular Arial, without the generated date.
 */
using System.Drawing;

namespace FrameworkBO.FormattingTemplates.TXTextControlServices.TXTextControlServicesDtos
{
    public class WatermarkDto
    {
        public string WatermarkText { get; set; }
        public WatermarkOrientation Orientation { get; set; }
        public bool IncludeGeneratedDate { get; set; }
        public string GeneratedOnWatermarkText { get; set; }
        public FontDto Font { get; set; }
        public SolidBrushDto SolidBrush { get; set; }

        public WatermarkDto()
        {
            WatermarkText = "CONFIDENTIAL";
            Orientation = WatermarkOrientation.Diagonal;
            IncludeGeneratedDate = false;
            GeneratedOnWatermarkText = "Generated on ";
            Font = new FontDto() { Name = "Arial", Size = 40, Style = FontStyle.Regular, Unit = GraphicsUnit.Pixel };
            SolidBrush = new SolidBrushDto() { Alpha = 128, Color = Color.LightGray };
        }
    }
}
