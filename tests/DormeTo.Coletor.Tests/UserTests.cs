/*
 * Checks User.GetCurrentUser against a hand-filled database: u1 is not active and u2 is active but
 * removed, so only u3 qualifies. The user it returns must carry the role, unit and token loaded
 * from their own tables.
 */
using DormeTo.Coletor.Db;
using DormeTo.Coletor.Model;
using Xunit;

namespace DormeTo.Coletor.Tests
{
    public class UserTests
    {
        [Fact]
        public void GetCurrentUserTakesTheActiveUserWithRoleUnitAndToken()
        {
            using (new TestDatabase())
            using (var conn = new Database().GetConnection())
            {
                conn.InsertOrReplace(new Unit { Id = 3, Name = "Lab" });
                conn.Insert(new Role { Identifier = "r1", Name = "Technician" });
                var token = new Token { AccessToken = "abc" };
                // token.Id is read after this insert to set u3's TokenId.
                conn.Insert(token);
                conn.Insert(new User { Identifier = "u1", Name = "Idle", UnitId = 3, RoleIdentifier = "r1" });
                conn.Insert(new User { Identifier = "u2", Name = "Gone", UnitId = 3, RoleIdentifier = "r1", IsActive = true, Removed = true });
                conn.Insert(new User { Identifier = "u3", Name = "Ana", UnitId = 3, RoleIdentifier = "r1", IsActive = true, TokenId = token.Id });

                var user = User.GetCurrentUser(conn);

                Assert.Equal("u3", user.Identifier);
                Assert.Equal("Technician", user.Role.Name);
                Assert.Equal("Lab", user.Unit.Name);
                Assert.Equal("abc", user.Token.AccessToken);
            }
        }
    }
}
