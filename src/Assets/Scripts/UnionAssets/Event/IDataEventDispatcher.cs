/*
 * Handler delegate for dispatched events that carry a CEvent payload.
 */
using UnityEngine;

namespace UnionAssets.FLE
{
	public delegate void DataEventHandlerFunction (CEvent e);
}
