// Stand-in for the maker's shared sign-in library (Assemble.Desktop.Login.Models), written from ClassEditor's callers.
namespace Assemble.Desktop.Login.Models
{
    /// <summary>
    /// A site URL and the user signed in to it. Equal when both are equal.
    /// </summary>
    public class LoginParams
    {
        public LoginParams()
        {
        }

        public LoginParams(string uri, string userName)
        {
            URI = uri;
            UserName = userName;
        }

        public string URI { get; set; }
        public string UserName { get; set; }

        public bool IsValid()
        {
            return !string.IsNullOrEmpty(URI) && !string.IsNullOrEmpty(UserName);
        }

        public override bool Equals(object obj)
        {
            return obj is LoginParams other && other.URI == URI && other.UserName == UserName;
        }

        public override int GetHashCode()
        {
            return (URI + "\n" + UserName).GetHashCode();
        }
    }
}
