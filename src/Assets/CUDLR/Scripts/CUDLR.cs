/*
 * Holds a console command queued for later execution, pairing the command's attribute with its
 * string arguments.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CUDLR {
	struct QueuedCommand {
		public CommandAttribute command;
		public string[] args;
	}

}
