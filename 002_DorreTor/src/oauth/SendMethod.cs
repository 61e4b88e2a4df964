/*
 * One share target as built by OAuth.updateMethod: share id and name, the account's oauth url as
 * token, and its sender.
 */
using System.Reflection;
namespace DorreTor.oauth
{
	public class SendMethod
	{
		public string id
		{
			get;
			set;
		}
		public string name
		{
			get;
			set;
		}
		public string token
		{
			get;
			set;
		}
		public ISend source
		{
			get;
			set;
		}
		public MethodInfo method
		{
			get;
			set;
		}
	}
}
