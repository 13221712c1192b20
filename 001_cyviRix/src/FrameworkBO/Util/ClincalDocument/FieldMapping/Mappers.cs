/*
 * Holds the patient, provider and organization mappers, which all share one IBuilderHelpers
 * instance. Each getter creates its mapper on first read and then returns that cached instance. A
 * setter replaces the cached instance, and setting null makes the next read create a fresh one.
 * The constructor is protected, so code outside subclasses obtains an instance through Create.
 */
using FrameworkBO.Util.ClincalDocument.Interface;

namespace FrameworkBO.Util.ClincalDocument.FieldMapping
{
	public class Mappers : IDataMappers
	{
		private PatientDataMapper patientDataMapper;
		private ProviderDataMapper providerDataMapper;
		private OrganizationDataMapper organizationDataMapper;
		private readonly IBuilderHelpers helpers;

		public static IDataMappers Create(IBuilderHelpers helpers) => new Mappers(helpers);

		protected Mappers(IBuilderHelpers helpers)
		{
			this.helpers = helpers;
		}


		public PatientDataMapper Patient
		{
			get
			{
				if (patientDataMapper == null)
				{
					patientDataMapper = new PatientDataMapper(helpers);
				}
				return patientDataMapper;
			}
			set => patientDataMapper = value;
		}

		public ProviderDataMapper Provider
		{
			get
			{
				if (providerDataMapper == null)
				{
					providerDataMapper = new ProviderDataMapper(helpers);
				}
				return providerDataMapper;
			}
			set => providerDataMapper = value;
		}


		public OrganizationDataMapper Organization
		{
			get
			{
				if (organizationDataMapper == null)
				{
					organizationDataMapper = new OrganizationDataMapper(helpers);
				}
				return organizationDataMapper;
			}
			set => organizationDataMapper = value;
		}
	}
}
