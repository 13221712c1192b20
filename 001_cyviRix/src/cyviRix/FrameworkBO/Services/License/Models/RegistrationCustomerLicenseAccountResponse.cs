/*
 * Wraps an optional customer account and an optional developer account, and answers id, name,
 * VarName and VarId queries from whichever one is present. Every getter prefers the customer
 * account when that reference is non-null and otherwise falls back to the developer account. When
 * both are null, the getter returns null. The choice depends only on the account reference, not on
 * its fields, so a customer account whose fields are null still hides the developer values.
 */
namespace cyviRix.FrameworkBO.Services.License.Models {
  public class RegistrationCustomerLicenseAccountResponse {

    public RegistrationCustomerLicenseAccountResponse(RegistrationCustomerAccount customerAccount, RegistrationCustomerAccount developerAccount) {
      _customerAccount = customerAccount;
      _developerAccount = developerAccount;
    }

    private RegistrationCustomerAccount _customerAccount { get; }

    private RegistrationCustomerAccount _developerAccount { get; }

    public string GetAccountId() {
      if (_customerAccount != null)
        return _customerAccount.AccountId;
      return _developerAccount?.AccountId;
    }

    public string GetAccountName() {
      if (_customerAccount != null)
        return _customerAccount.Name;
      return _developerAccount?.Name;
    }

    public string GetVar() {
      if (_customerAccount != null)
        return _customerAccount.VarName;
      return _developerAccount?.VarName;
    }

    public string GetVarId() {
      if (_customerAccount != null)
        return _customerAccount.VarId;
      return _developerAccount?.VarId;
    }

  }


  public class RegistrationCustomerAccount {
    public RegistrationCustomerAccount(string accountId, string name, string varName, string varId) {
      AccountId = accountId;
      Name = name;
      VarName = varName;
      VarId = varId;
    }

    public string AccountId { get; }

    public string Name { get; }

    public string VarId { get; }

    public string VarName { get; }
  }

}
