// Stand-in for QS.Project.Domain.UserBase and its mapping on the users table.
using FluentNHibernate.Mapping;
using QS.DomainModel.Entity;
using QS.Project.DB;

namespace QS.Project.Domain
{
	public class UserBase : PropertyChangedBase, IDomainObject, IUserInfo
	{
		public virtual int Id { get; set; }
		public virtual string Name { get; set; }
		public virtual string Login { get; set; }
		public virtual string Email { get; set; }
		public virtual bool IsAdmin { get; set; }
		public virtual bool Deactivated { get; set; }
	}
}

namespace QS.Project.HibernateMapping
{
	public class UserBaseMap : ClassMap<QS.Project.Domain.UserBase>
	{
		public UserBaseMap()
		{
			Table("users");
			Id(x => x.Id).Column("id").GeneratedBy.Native();
			Map(x => x.Name).Column("name");
			Map(x => x.Login).Column("login");
			Map(x => x.Email).Column("email");
			Map(x => x.IsAdmin).Column("admin");
			Map(x => x.Deactivated).Column("deactivated");
		}
	}
}
