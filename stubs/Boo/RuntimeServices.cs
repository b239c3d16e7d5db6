// Stand-in for the Boo language runtime (Boo.Lang.Runtime); declaring it also makes the Boo.Lang namespace exist.
namespace Boo.Lang.Runtime
{
	public static class RuntimeServices
	{
		/// <summary>Boo's == : equal references or Equals.</summary>
		public static bool EqualityOperator(object lhs, object rhs) => lhs == rhs || (lhs != null && lhs.Equals(rhs));
	}
}
