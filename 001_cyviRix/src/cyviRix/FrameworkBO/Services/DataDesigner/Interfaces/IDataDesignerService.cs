/*
 * Converts data-designer control states between XElement nodes and ControlStateDto, merges changes
 * into a DTO, and builds the container element for a DTO list.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using cyviRix.FrameworkBO.Services.DataDesigner.Dtos;


namespace cyviRix.FrameworkBO.Services.DataDesigner.Interfaces {
	public interface IDataDesignerService {
		string GetControlStatesNodeName();
		ControlStateDto MapToControlState(XElement xele);
		XElement MapToXElement(ControlStateDto dto);
		/// <summary>
		/// Copies values from dtoChanges into dtoToUpdate, which is changed in place.
		/// </summary>
		void UpdateControlStateDto(ControlStateDto dtoToUpdate, ControlStateDto dtoChanges);
      XElement CreateControlStatesXElement(List<ControlStateDto> dtos);   
   }
}
