// Stand-in for QS.Services: the signed-in user's row of the users table.
using System.Linq;
using NHibernate;
using QS.Project.Domain;

namespace QS.Services
{
	public interface IUserService
	{
		/// <summary>The users row whose login is the signed-in login, or null.</summary>
		UserBase GetCurrentUser();
	}

	public class UserService : IUserService
	{
		readonly ISessionFactory factory;
		readonly string login;

		public UserService(ISessionFactory factory, string login)
		{
			this.factory = factory;
			this.login = login;
		}

		public UserBase GetCurrentUser()
		{
			using(var session = factory.OpenSession())
				return session.QueryOver<UserBase>().Where(x => x.Login == login).Take(1).SingleOrDefault();
		}
	}
}
