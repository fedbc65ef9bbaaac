/*
 * Maps "users" rows to User records. Token, Unit and Role are marked Ignore and kept out of the
 * table. The loaders fill them from the TokenId, UnitId and RoleIdentifier columns. GetCurrentUser
 * and GetUser each find one row and then resolve those three related records the same way.
 * GetUsers returns plain rows for one unit, with those fields left unresolved.
 */
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DormeTo.Coletor.Model
{
    [Table("users")]
    [Preserve(AllMembers = true)]
    public class User : Base
    {
        /// <summary>
        /// A new user starts with empty strings, a zero TokenId and an empty Token rather than
        /// nulls.
        /// </summary>
        public User()
        {
            Identifier = "";
            Name = "";
            TokenId = 0;
            Token = new Token();
        }

        public string Name { get; set; }
        public string Login { get; set; }
        public string Password { get; set; }
        [Ignore]
        public Token Token { get; set; }
        public int? TokenId { get; set; }
        [Ignore]
        public Unit Unit { get; set; }
        public int UnitId { get; set; }
        public bool IsActive { get; set; }
        public string RoleIdentifier { get; set; }
        [Ignore]
        public Role Role { get; set; }
        private bool _frontCamera;
        public bool FrontCamera
        {
            get { return _frontCamera; }
            // SetProperty from Base stores the value and does any change handling Base defines,
            // unlike the other auto-properties.
            set => SetProperty(ref _frontCamera, value);
        }

        public static User GetCurrentUser(SQLiteConnection conn)
        {
            // The first row that is both active and not removed is taken as the current user.
            User user = conn.Table<User>().FirstOrDefault(u => !u.Removed && u.IsActive);
            if (user == null)
                return null;
            // A TokenId of null or 0 both mean no token, so Token becomes null instead of the
            // constructor's empty Token.
            if (!user.TokenId.HasValue || user.TokenId.Value == 0)
                user.Token = null;
            else
                user.Token = conn.Get<Token>(user.TokenId.Value);
            // Role is keyed by its string identifier, not by an int id.
            user.Role = conn.Get<Role>(user.RoleIdentifier);
            user.Unit = conn.Get<Unit>(user.UnitId);
            return user;
        }
        public static List<User> GetUsers(SQLiteConnection conn, int unitId, string performersIdentifiers)
        {
            var result = conn.Table<User>().Where(u => !u.Removed && u.UnitId == unitId).OrderBy(u => u.Name).ToList();
            if (!string.IsNullOrWhiteSpace(performersIdentifiers))
            {
                // The identifiers are searched as one string, so a user is kept when its
                // Identifier occurs anywhere in it; "12" is kept for "A12,B7".
                result = result.Where(u => performersIdentifiers.Contains(u.Identifier)).ToList();
            }
            return result;
        }
        public static User GetUser(SQLiteConnection conn, int unitId, string login, string password)
        {
            // ToList loads every user row before filtering. The lowercasing then runs in memory.
            // Login matches case-insensitively, but the password must match exactly.
            User user = conn.Table<User>().ToList().FirstOrDefault(u => !u.Removed && u.UnitId == unitId && u.Login.ToLower() == login.ToLower() && u.Password == password);
            if (user == null)
                return null;
            if (!user.TokenId.HasValue || user.TokenId.Value == 0)
                user.Token = null;
            else
                user.Token = conn.Get<Token>(user.TokenId.Value);
            user.Role = conn.Get<Role>(user.RoleIdentifier);
            user.Unit = conn.Get<Unit>(user.UnitId);
            return user;
        }
    }
}
