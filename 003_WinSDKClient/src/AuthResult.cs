/*
 * Authentication result that extends Result with an id-auth value and an age. ToString shows only
 * those two numbers.
 */
namespace WinSDK.Client
{
    using WinSDK.Common.Def.Params;

    public class AuthResult : Result
    {
        private int idAuth;
        private int age;

        public AuthResult()
        {
        }

        /// <summary>
        /// Copies age, idAuth and the inherited result and message. A null source leaves every
        /// field at its default, so age and idAuth stay 0.
        /// </summary>
        public AuthResult(AuthResult result)
        {
            if (result == null)
            {
                return;
            }
            setAge(result.getAge());
            setIdAuth(result.getIdAuth());
            setResult(result.getResult());
            setMessage(result.getMessage());
        }

        public int getAge()
        {
            return age;
        }

        public void setAge(int age)
        {
            this.age = age;
        }

        public int getIdAuth()
        {
            return idAuth;
        }

        public void setIdAuth(int idAuth)
        {
            this.idAuth = idAuth;
        }

        public override string ToString()
        {
            return "AuthResult{" +
                    "idAuth=" + idAuth +
                    ", age=" + age +
                    '}';
        }
    }
}
