/*
 * Custom note print settings as a list of patient entries, each with an id, a name and a display
 * order. The list starts null.
 */
using System;
using System.Collections.Generic;

namespace AppService.Core.Models.Users.Settings
{
    public class UserSettingsCustomNotePrintsDto
    {
        public class CustomNotePrintPatientDto
        {
            public Guid Id { get; set; }
            public string Name { get; set; }
            public int DisplayOrder { get; set; }
        }

        public List<CustomNotePrintPatientDto> Patients { get; set; }
    }
}
