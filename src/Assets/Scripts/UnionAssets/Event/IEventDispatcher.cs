/*
 * Handler delegate for dispatched events that carry no data.
 */
using UnityEngine;


namespace UnionAssets.FLE
{

	public delegate void EventHandlerFunction ();
}
