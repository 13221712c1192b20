using cyviRix.Framework.Interfaces;

namespace ApplicationServer.Interfaces
{
    /// <summary>Access to cached imaging studies: a temporary share for a study, and its removal.</summary>
    public interface IDicom
    {
        /// <summary>The account that opens the study with the accession number, fetching the study first when it is not cached.</summary>
        string GetInformation(IDBContext dbContext, string AccessionNumber);

        /// <summary>Removes the account that GetInformation made.</summary>
        void RemoveShare(IDBContext dbContext, string User);
    }
}
