/*
 * Plain holder for an account name, a password, a storage-permission flag and a LoginEntity.
 * Values are read and written through getter and setter pairs with no checks.
 */
namespace WinSDK.Client
{
    public class RandomRegisterEntity
    {
        private string account;
        private string pass;
        private bool isStoragePermission;
        LoginEntity loginEntity;

        public LoginEntity getLoginEntity()
        {
            return loginEntity;
        }

        public void setLoginEntity(LoginEntity loginEntity)
        {
            this.loginEntity = loginEntity;
        }

        public string getAccount()
        {
            return account;
        }

        public void setAccount(string account)
        {
            this.account = account;
        }

        public string getPass()
        {
            return pass;
        }

        public void setPass(string pass)
        {
            this.pass = pass;
        }

        public bool getIsStoragePermission()
        {
            return isStoragePermission;
        }

        /// <summary>
        /// The setter is named setStoragePermission while its getter is getIsStoragePermission.
        /// Both use the same field.
        /// </summary>
        public void setStoragePermission(bool storagePermission)
        {
            isStoragePermission = storagePermission;
        }
    }
}
