/*
 * Holds one patient's demographic fields as filled by the chart parser, which sets public writable
 * properties by reflection using names from the mapping. Every string field starts as an empty
 * string and is read back through CDUtil.RN. Gender is created on demand, and the birth date is
 * kept both as original text and as an optional parsed DateTime.
 */
using System;

namespace FrameworkBO.Util.ChartDocParsing
{
    public class ChartDocument_BasicDemographics
    {
        private string _prefix = "";
        private string _firstName = "";
        private string _middleName = "";
        private string _lastName = "";
        private string _suffix = "";
        private string _medicalRecordNumber = "";
        private string _alternateID = "";
        private string _phone1 = "";
        private string _phone1Description = "";
        private string _phone2 = "";
        private string _phone2Description = "";
        private string _SSN = "";
        private string _ID = "";
        private string _birthDateOriginal = "";
        /// <summary>
        /// Stays null unless assigned directly or set through the BirthDateOriginal setter.
        /// </summary>
        private DateTime? _birthDate;
        private CodedValue _gender;

        public string ID
        {
            get
            {
                return CDUtil.RN(_ID);
            }
            set
            {
                _ID = value;
            }
        }
        public string Prefix
        {
            get
            {
                return CDUtil.RN(_prefix);
            }
            set
            {
                _prefix = value;
            }
        }
        public string FirstName
        {
            get
            {
                return CDUtil.RN(_firstName);
            }
            set
            {
                _firstName = value;
            }
        }
        public string MiddleName
        {
            get
            {
                return CDUtil.RN(_middleName);
            }
            set
            {
                _middleName = value;
            }
        }
        public string LastName
        {
            get
            {
                return CDUtil.RN(_lastName);
            }
            set
            {
                _lastName = value;
            }
        }
        public string Suffix
        {
            get
            {
                return CDUtil.RN(_suffix);
            }
            set
            {
                _suffix = value;
            }
        }
        /// <summary>
        /// The getter creates an empty CodedValue on first read, so callers reading Gender never
        /// get null. The parser can still assign a built CodedValue through the setter.
        /// </summary>
        public CodedValue Gender
        {
            get
            {
                if (_gender == null)
                {
                    _gender = new CodedValue();
                }
                return _gender;
            }
            set
            {
                _gender = value;
            }
        }
        public string MedicalRecordNumber
        {
            get
            {
                return CDUtil.RN(_medicalRecordNumber);
            }
            set
            {
                _medicalRecordNumber = value;
            }
        }
        public string AlternateID
        {
            get
            {
                return CDUtil.RN(_alternateID);
            }
            set
            {
                _alternateID = value;
            }
        }
        public string Phone1
        {
            get
            {
                return CDUtil.RN(_phone1);
            }
            set
            {
                _phone1 = value;
            }
        }
        public string Phone1Description
        {
            get
            {
                return CDUtil.RN(_phone1Description);
            }
            set
            {
                _phone1Description = value;
            }
        }
        public string Phone2
        {
            get
            {
                return CDUtil.RN(_phone2);
            }
            set
            {
                _phone2 = value;
            }
        }
        public string Phone2Description
        {
            get
            {
                return CDUtil.RN(_phone2Description);
            }
            set
            {
                _phone2Description = value;
            }
        }
        public string SSN
        {
            get
            {
                return CDUtil.RN(_SSN);
            }
            set
            {
                _SSN = value;
            }
        }
        /// <summary>
        /// Read-only, so a mapping naming it is skipped by the parser's reflection setter. It
        /// prefers the parsed date in short-date form when that date is later than
        /// DateTime.MinValue, and otherwise falls back to the original text.
        /// </summary>
        public string PrintableBirthDate
        {
            get
            {
                if (_birthDate.HasValue && _birthDate.Value > DateTime.MinValue)
                {
                    return _birthDate.Value.ToShortDateString();
                }
                
                return CDUtil.RN(_birthDateOriginal);
            }
        }
        public DateTime? BirthDate
        {
            get
            {
                return _birthDate;
            }
            set
            {
                _birthDate = value;
            }
        }

        /// <summary>
        /// The setter keeps the raw text and passes _birthDate by reference to
        /// CDUtil.SetDateIfValid, so mapping the chart's date text here is what gives BirthDate a
        /// value.
        /// </summary>
        public string BirthDateOriginal
        {
            get
            {
                return CDUtil.RN(_birthDateOriginal);
            }
            set
            {
                _birthDateOriginal = value;
                CDUtil.SetDateIfValid(_birthDateOriginal, ref _birthDate);
            }
        }
	}

    
}
