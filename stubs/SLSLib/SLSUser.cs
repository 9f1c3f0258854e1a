// Stand-in for SLSLib, the vendor's cloud sign-in and subscription client (the maker's own, not
// published): the signed-in user. It signs in any non-empty user name with a non-empty password,
// signs out, and restores a user signed in elsewhere (App, from a request file).
using System;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace SLSLib
{
    public class SLSUser
    {
        public bool LoggedIn { get; private set; }
        public string Username { get; private set; }
        public string AuthToken { get; private set; }
        public string ProfileJson { get; private set; }

        /// <summary>A signed-in user from the token, profile and user name a request file carries.</summary>
        public static SLSUser Restore(string authToken, string profileJson, string username)
        {
            return new SLSUser { AuthToken = authToken, ProfileJson = profileJson, Username = username, LoggedIn = true };
        }

        /// <summary>
        /// Ok for a non-empty user name and password: signed in, with a token and profile computed
        /// from the user name. Otherwise LicenseServiceError, and the user stays signed out.
        /// </summary>
        public Task<eRetStatus> LoginAsync(string user, string password)
        {
            if (string.IsNullOrEmpty(user) || string.IsNullOrEmpty(password))
                return Task.FromResult(eRetStatus.LicenseServiceError);

            Username = user;
            AuthToken = Hash(user);
            ProfileJson = "{\"username\":\"" + user.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"}";
            LoggedIn = true;
            return Task.FromResult(eRetStatus.Ok);
        }

        public void LogOut()
        {
            LoggedIn = false;
        }

        /// <summary>Hex SHA-256 of the text's UTF-8 bytes.</summary>
        internal static string Hash(string text)
        {
            using (var sha = SHA256.Create())
                return BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(text))).Replace("-", string.Empty);
        }
    }
}
