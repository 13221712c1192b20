/*
 * A plain data holder that pairs a menu name and display text with a message type Guid.
 */
using System;
using AppService.Core.Models.AppointmentQueue;
using FrameworkBO.Server.Interfaces.PatientMenu;
using cyviRix.Prm.BusinessObject;
using cyviRix.FrameworkBO.PatientMenu;

namespace FrameworkBO.Server.PatientMenu.MenuItems
{
	internal class MessageMenuItemDefinition
	{
		public string Name;
		public string MenuText;
		public Guid MessageType;
	}
}
