/*
 * Finds every method marked with DebugCommandAttribute in the loaded assemblies, indexes it by
 * command name and by each alias, and runs it by name with string arguments converted to its
 * parameter types. The static constructor builds both lookups once, on first use of the class, so
 * every public call reads from them. Usage text and alias lists are read back from the attribute
 * on the indexed method.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Reflection;

public static class DebugCommand {
	/// <summary>
	/// DeclaredOnly makes each method turn up once, under the type that declares it. Instance
	/// methods are included only so that they can be rejected with an error.
	/// </summary>
	private const BindingFlags methodBindingFlags =
		BindingFlags.DeclaredOnly |
		BindingFlags.Instance |
		BindingFlags.Public |
		BindingFlags.Static |
		BindingFlags.NonPublic;
	/// <summary>
	/// Primary names and alias names live in separate maps. RunCommand tries primary names first,
	/// so a name found in both maps resolves to the primary command.
	/// </summary>
	private static Dictionary<string, MethodInfo> cachedMethods;
	private static Dictionary<string, MethodInfo> aliasMethods;

	static DebugCommand() {
		cachedMethods = new Dictionary<string, MethodInfo>();
		aliasMethods = new Dictionary<string, MethodInfo>();
		MethodInfo[] found = FindMethodsFromAssemblies();
		foreach (var method in found) {
			DebugCommandAttribute attribute = GetDebugCommandAttribute(method);
			// Dictionary.Add throws on a repeated key, so two methods sharing a command name, or
			// sharing an alias, make the static constructor throw.
			cachedMethods.Add(attribute.command, method);
			if (attribute.aliases != null) {
				foreach (string alias in attribute.aliases) {
					aliasMethods.Add(alias, method);
				}
			}
		}
	}

	public static object RunCommand(string command, string[] args) {
		MethodInfo method;
		if (cachedMethods.TryGetValue(command, out method)) {
			return InvokeMethod(method, args);
		}
		if (aliasMethods.TryGetValue(command, out method)) {
			return InvokeMethod(method, args);
		}
		// Unknown names return null, which is also what Invoke returns for a void command, so the
		// result alone does not tell the two apart.
		return null;
	}

	public static IEnumerable<string> GetCommands() {
		// Only primary names are listed, sorted with the default string comparer; aliases are left
		// out.
		return cachedMethods.Keys.OrderBy(command => command);
	}

	public static string GetCommandString(string command) {
		MethodInfo method;
		if (cachedMethods.TryGetValue(command, out method)) {
			DebugCommandAttribute attribute = GetDebugCommandAttribute(method);
			StringBuilder usageBuilder = new StringBuilder();
			usageBuilder.Append(command);
			int argCount = 0;
			// Each parameter becomes a <name> placeholder, e.g. a method (int x, int y) under
			// "warp" gives "warp <x> <y>".
			foreach (var param in method.GetParameters()) {
				usageBuilder.Append(" ");
				usageBuilder.AppendFormat("<{0}>", param.Name);
				++argCount;
			}
			usageBuilder.AppendFormat("\n\t{0}", attribute.description ?? "No description.");
			if (attribute.aliases != null) {
				// Two or more aliases are joined with commas under a plural label, and a single
				// alias gets the singular label. An empty array adds nothing.
				if (attribute.aliases.Length >= 2) {
					usageBuilder.AppendFormat("\n\tAliases: {0}", string.Join(", ", attribute.aliases));
				} else if (attribute.aliases.Length >= 1) {
					usageBuilder.AppendFormat("\n\tAlias: " + attribute.aliases.First());
				}
			}
			return usageBuilder.ToString();
		}
		return null;
	}

	public static IEnumerable<string> GetAliases(string command) {
		MethodInfo method;
		if (cachedMethods.TryGetValue(command, out method)) {
			DebugCommandAttribute attribute = GetDebugCommandAttribute(method);
			if (attribute.aliases != null) {
				return attribute.aliases;
			}
		}
		// Lookup is by primary name only. Passing an alias, or a command that has no aliases,
		// yields an empty sequence.
		return Enumerable.Empty<string>();
	}

	private static MethodInfo[] FindMethodsFromAssemblies() {
		List<MethodInfo> found = new List<MethodInfo>();
		foreach (var clazz in GetAllClassesAndValueTypes()) {
			foreach (MethodInfo method in clazz.GetMethods(methodBindingFlags)) {
				DebugCommandAttribute attribute = GetDebugCommandAttribute(method);
				// Unmarked methods are skipped. A marked instance or generic method aborts the
				// whole scan, because Invoke is later called with a null target and no type
				// arguments.
				if (attribute == null) continue;
				if (!method.IsStatic) {
					throw new InvalidOperationException("Debug command method must be static: " + GetMethodName(method));
				}
				if (method.IsGenericMethod) {
					throw new InvalidOperationException("Debug command method must be non-generic: " + GetMethodName(method));
				}
				found.Add(method);
			}
		}
		return found.ToArray();
	}

	private static object InvokeMethod(MethodInfo method, string[] args) {
		List<object> invokerArgs = new List<object>();
		int argCount = 0;
		foreach (ParameterInfo param in method.GetParameters()) {
			// Extra arguments are ignored. With fewer arguments than parameters the array comes
			// out short, and Invoke throws a parameter-count exception.
			if (argCount >= args.Length) break;
			// Convert.ChangeType parses each string through IConvertible, e.g. "5" into int 5.
			// Text that does not parse, or a type it cannot convert to, throws here.
			object invokerArg = Convert.ChangeType(args[argCount], param.ParameterType);
			invokerArgs.Add(invokerArg);
			++argCount;
		}
		return method.Invoke(null, invokerArgs.ToArray());
	}

	private static string GetMethodName(MethodInfo method) {
		return string.Format("{0}.{1}", method.DeclaringType, method.Name);
	}

	private static IEnumerable<Type> GetAllClassesAndValueTypes() {
		foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies()) {
			foreach (var type in assembly.GetTypes()) {
				// Keeps classes and structs, with enums counting as value types. Interfaces are
				// skipped.
				if (!type.IsClass && !type.IsValueType) {
					continue;
				} else {
					yield return type;
				}
			}
		}
	}

	private static DebugCommandAttribute GetDebugCommandAttribute(MethodInfo method) {
		// Because inherit is false, only an attribute placed directly on this method counts. A
		// null result means the method is not a command.
		DebugCommandAttribute[] attributes = (DebugCommandAttribute[])
			method.GetCustomAttributes(typeof(DebugCommandAttribute), false);
		if (attributes.Length > 0) {
			return attributes[0];
		} else {
			return null;
		}
	}

}
