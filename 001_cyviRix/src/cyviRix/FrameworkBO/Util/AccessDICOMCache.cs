/*
 * Hands out access to cached DICOM images by accession number, creating a new local account on the
 * cache server for each hit. GetInformation searches the cached-image list through FindImage. On a
 * miss it runs a query/retrieve component in a separate AppDomain and searches once more.
 * FindImage calls ReadConfig first, which fills the machine name and group name that
 * createCacheUser and removeCacheUser both depend on. RemoveShare does not read the config itself,
 * so it relies on the fields an earlier lookup on the same instance filled.
 */
using System;
using System.Xml;
using System.Collections;
using System.DirectoryServices;
using System.Security.Cryptography;
using cyviRix.Framework.Interfaces;
using ApplicationServer.Interfaces;

namespace cyviRix.FrameworkBO.Util
{
	public class AccessDICOMCache : IDicom
	{
		/// <summary>
		/// Filled by ReadConfig from the MachineName element and used to build the WinNT computer
		/// path.
		/// </summary>
		private string CacheServerMachineName;
		/// <summary>
		/// Name of the local group on that machine that new accounts join and leave.
		/// </summary>
		private string CacheServerGrpName;
		private const string m_strFileName="DICOMCacheConfig.xml";

		/// <summary>
		/// Candidate characters for Generate; replaced with a fresh list on every call.
		/// </summary>
		private ArrayList CharPool;

		/// <summary>
		/// Returns "virtualPath|user|password|machine" for the first entry whose AccessionNo
		/// attribute equals val. Returns "0" when typ is not AccessionNo (compared ignoring case)
		/// or when no entry matches.
		/// </summary>
		private string FindImage(string typ, string val)
		{
			ReadConfig();
			
			XmlDocument doc=new XmlDocument();
			// A relative path, so it is resolved against the process working directory.
			doc.Load("ChachedList.xml");
			XmlNodeList childlist = doc.DocumentElement.ChildNodes;
			
			if (String.Compare(typ, "AccessionNo", true) == 0)
			{
				for (int i=0;i<childlist.Count;i++)
				{
					XmlNode currNode=childlist.Item(i);
					if (val == currNode.Attributes.GetNamedItem("AccessionNo").Value)
					{
						// A new account is created on every match, so each repeated lookup of the
						// same accession number adds another account until RemoveShare deletes it.
						string userName = Generate(8, false);
						string Password = Generate(8, true);
						createCacheUser(userName,Password);

						string virtualPath = currNode.Attributes.GetNamedItem("VirtualPath").Value;
						string imagePath = currNode.Attributes.GetNamedItem("ImagePath").Value;
						return (virtualPath + "|" + userName + "|" + Password +"|"+ CacheServerMachineName);
					}
				}
			}
			// GetInformation tests for this exact string to detect a miss.
			return "0";
		}

		/// <summary>
		/// Uses the ADSI WinNT provider. The account is committed before its Path is added to the
		/// group. Any failure is written to the console and rethrown to the caller.
		/// </summary>
		private void createCacheUser(string UserName, string Password)
		{
			try
			{
				DirectoryEntry directoryEntry =new DirectoryEntry("WinNT://" + CacheServerMachineName + ",computer");
				DirectoryEntry group;
				DirectoryEntry newUser = directoryEntry.Children.Add(UserName,"user");
				newUser.Invoke("SetPassword",new object[]{Password});
				newUser.Invoke("Put",new object[]{"Description","DICOM Temporary User"});
				newUser.CommitChanges();
				group = directoryEntry.Children.Find(CacheServerGrpName,"group");
				if (group != null)
					group.Invoke("Add",new object[]{newUser.Path.ToString()});
				
				group.CommitChanges();
				group.Close();
				newUser.Close();
				directoryEntry.Close();
			}
			catch (Exception exception)
			{
				Console.WriteLine(exception.Message);
				throw;
			}


		}

		/// <summary>
		/// Mirrors createCacheUser, except that failures are only written to the console and not
		/// rethrown, so RemoveShare reports no error.
		/// </summary>
		private void removeCacheUser(string UserName)
		{
			try
			{
				DirectoryEntry directoryEntry =new DirectoryEntry("WinNT://" + CacheServerMachineName + ",computer");
				DirectoryEntry group;
				DirectoryEntry user = directoryEntry.Children.Find(UserName, "user");
				group = directoryEntry.Children.Find(CacheServerGrpName,"group");
				if (group != null)
					group.Invoke("Remove", new object[]{user.Path.ToString()});
				
				group.CommitChanges();
				group.Close();
				directoryEntry.Children.Remove(user);
				directoryEntry.Close();
			}
			catch (Exception exception)
			{
				Console.WriteLine(exception.Message);
			}
		}

		/// <summary>
		/// Without symbols the pool holds 62 characters (26 + 26 + 10). With symbols 22 punctuation
		/// characters are added, giving 84; each of the Length positions is drawn independently.
		/// </summary>
		private string Generate(int Length, bool Symbols) 
		{
			string sTemp = "";
			CharPool = new ArrayList();
			BuildCharacters(Symbols);

			using (RandomNumberGenerator random = RandomNumberGenerator.Create())
			{
				for (int intLoop=0; intLoop<Length; intLoop++)
					sTemp += CharPool[NextIndex(random, CharPool.Count)];
			}

			return sTemp;
		}

		/// <summary>
		/// Reduces four random bytes, read as an unsigned integer, to a value in 0..count-1. count
		/// must be positive, or the modulo throws.
		/// </summary>
		private static int NextIndex(RandomNumberGenerator random, int count)
		{
			byte[] buffer = new byte[4];
			random.GetBytes(buffer);
			return (int)(BitConverter.ToUInt32(buffer, 0) % (uint)count);
		}

		/// <summary>
		/// Appends a–z, A–Z and 0–9. When Symbols is set, it also appends the characters from '!'
		/// to '/' and from ':' to '@'.
		/// </summary>
		private void BuildCharacters(bool Symbols) 
		{
			for (int charCode=97; charCode<123; charCode++)
				CharPool.Add(Convert.ToChar(charCode).ToString());

			for (int charCode=65; charCode<91; charCode++)
				CharPool.Add(Convert.ToChar(charCode).ToString());

			for (int charCode=48; charCode<58; charCode++)
				CharPool.Add(Convert.ToChar(charCode).ToString());

			if (Symbols) 
			{
				for (int charCode=33; charCode<48; charCode++)
					CharPool.Add(Convert.ToChar(charCode).ToString());

				for (int charCode=58; charCode<65; charCode++)
					CharPool.Add(Convert.ToChar(charCode).ToString());
			}
		}

		/// <summary>
		/// Scans the top-level children of the config root for CacheServer elements. If several
		/// exist, the last one wins; if none exist, the fields keep their earlier values.
		/// </summary>
		private void ReadConfig()	
		
		{
			XmlDocument doc=new XmlDocument();
			doc.Load(m_strFileName);
			XmlNodeList childlist = doc.DocumentElement.ChildNodes;

			for (int i=0;i<childlist.Count;i++)
			{
				XmlNode currNode2=childlist.Item(i);
				if (childlist.Item(i).Name=="CacheServer"){
					CacheServerMachineName = currNode2["MachineName"].InnerText;
					CacheServerGrpName = currNode2["SecureGroupName"].InnerText;
				}
			}

		}

		#region implementing interface

		string IDicom.GetInformation(IDBContext dbContext, string AccessionNumber)
		{
			// FindImage compares the type ignoring case, so this uppercase form matches
			// "AccessionNo".
			string result = FindImage("ACCESSIONNO", AccessionNumber);
			if (result == "0")
			{
				// Loading the retrieval assembly into its own AppDomain lets it be unloaded right
				// after the call.
				AppDomain MyDomain=AppDomain.CreateDomain("DICOMDomain");
				Query_Retrieve.QueryRetrieve simpleQR = (Query_Retrieve.QueryRetrieve)MyDomain.CreateInstanceFromAndUnwrap("DICOMQryRetrieve.dll","Query_Retrieve.QueryRetrieve");
				string[] arg= new string[2];
				arg[0]="ACCESSIONNO";
				arg[1]=AccessionNumber;
				int ret = simpleQR.QryRetrieve(arg);
				AppDomain.Unload(MyDomain);
				// Searches again after the retrieval. The result, which can still be "0", goes
				// back unchanged.
				result = FindImage("ACCESSIONNO", AccessionNumber);
				return result;
			}
			return result;
		}

		void IDicom.RemoveShare(IDBContext dbContext, string User)
		{
			removeCacheUser(User);
		}
		
		#endregion
	}
}
