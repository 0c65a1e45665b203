/*
 * Lets a child be handed the ResponsiveTable that acts as its parent.
 */
using ALVITIA.Framework;

namespace ALVITIA.Framework {
	public interface IResponsiveTableChild {
		void RegisterAsParent(ResponsiveTable value);
	}
}
