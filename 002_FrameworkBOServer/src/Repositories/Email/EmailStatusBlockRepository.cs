/*
 * Reads email-address block records: the block token stored for one address, and the distinct
 * addresses that have any block record. Each method opens and disposes its own object context.
 */
using System.Collections.Generic;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.Prm.BusinessObject;

namespace FrameworkBO.Server.Repositories.Email;

public class EmailStatusBlockRepository : IEmailStatusBlockRepository
{
    private readonly IAppServerDbContext appServerDbContext;

    public EmailStatusBlockRepository(IAppServerDbContext appServerDbContext)
    {
        this.appServerDbContext = appServerDbContext;
    }

    public string ReadBlockToken(string emailAddress)
    {
        using var objectContext = appServerDbContext.GetDefaultObjectContext($"EmailStatusRepository.ReadEmailStatusList");
        var factory = new EmailStatusBlockFactory(objectContext);
        // FindFirst takes a single matching record, and when none matches the null-conditional
        // returns null instead of a token.
        var result = factory.FindFirst("EmailAddress = {0}", emailAddress);
        
        return result?.BlockToken;
    }
    
    public List<string> ReadEmailListAll()
    {
        using var objectContext = appServerDbContext.GetDefaultObjectContext($"EmailStatusRepository.ReadEmailListAll");
        List<string> result = new List<string>();

        foreach (EmailStatusBlock item in new EmailStatusBlockFactory(objectContext).FindAllObjects())
        {
            // Duplicates are dropped with a linear Contains, so addresses keep their first-seen
            // order and matching is ordinal and case-sensitive. The cost grows quadratically with
            // the number of rows.
            if (!result.Contains(item.EmailAddress))
            {
                result.Add(item.EmailAddress);
            }
        }

        return result;
    }
}
