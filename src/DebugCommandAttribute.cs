/*
 * Marks a method as a debug command and carries its name, optional description and aliases.
 */
using System;

public class DebugCommandAttribute : Attribute {
	public DebugCommandAttribute(string command) {
		this.command = command;
	}
	public string command { get; set; }
	public string description { get; set; }
	public string[] aliases { get; set; }
}
