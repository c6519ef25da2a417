/*
 * Declares a public class in this namespace that has no members, state or behavior.
 */
namespace Milatix.LionFramework.Data
{
	public class Definitions
	{
	}
}
