/*
 * Empty PropertyAttribute subclass that marks fields; it holds no data.
 */
using UnityEngine;

namespace Light2D
{
	public class ReadOnlyAttribute : PropertyAttribute
	{
	}
}
