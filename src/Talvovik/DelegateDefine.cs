using UnityEngine;

namespace Talvovik
{
	/// <summary>
	/// Callers may pass only the result, in which case detailProfile is null, so handlers must
	/// check it.
	/// </summary>
	public delegate void DetailProfileDelegate(OrangeResult result, DetailProfileInfo detailProfile = null);

	/// <summary>
	/// Answer of an SDK call that gives only its result.
	/// </summary>
	public delegate void OrangeDelegate(OrangeResult result);
}
