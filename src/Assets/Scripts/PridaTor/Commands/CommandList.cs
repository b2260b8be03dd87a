/*
 * Defines nine screen anchor positions, laid out as a three by three grid read row by row, and a
 * command interface whose Completed event signals the end of Execute.
 */
using System;
using UnityEngine;

public enum ScreenPosition
{
	UpperLeft,
	UpperMiddle,
	UpperRight,
	Left,
	Middle, 
	Right,
	LowerLeft,
	LowerMiddle,
	LowerRight
}

namespace Zenrorel.Commands
{
	public interface ICommand
	{
		event EventHandler Completed;
		void Execute ();
	}
}
