
/*
 * Refs adds nothing to BaseRefs; all behaviour comes from the base class.
 */
namespace ObtaRo{
	public class Refs : BaseRefs {
	}
}
