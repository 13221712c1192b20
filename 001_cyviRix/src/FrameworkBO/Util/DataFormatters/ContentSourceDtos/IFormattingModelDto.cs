/*
 * Declares a DTO that renders itself as an XElement and as a string.
 */
using System.Xml.Linq;

namespace FrameworkBO.Util.DataFormatters.ContentSourceDtos;

public interface IFormattingModelDto
{
	XElement ToXElement();

	string ToString();
}
