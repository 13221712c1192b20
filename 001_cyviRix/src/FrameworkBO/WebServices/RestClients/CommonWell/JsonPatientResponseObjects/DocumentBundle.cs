/*
 * Holds a bundle of documents: a resource type and an array of entries. Each entry pairs an id and
 * an Action string with one DocumentReference.
 */
using System;
using FrameworkBO.WebServices.RestClients.CommonWell.JsonObjects;

namespace FrameworkBO.WebServices.RestClients.CommonWell.JsonPatientResponseObjects
{
    public class DocumentBundle
    {
        public string resourceType { get; set; }
        public DocumentInfo[] entry { get; set; }
	}

	public class DocumentInfo
	{
		public string id { get; set; }
		public DocumentReference content { get; set; }
		public string Action { get; set; }
	}
}
