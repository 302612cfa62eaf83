/*
 * Serializable data shapes for a list of named endpoints, each with a URL, a Unity display flag
 * and key/value/description parameters.
 */
using System;
using System.Collections.Generic;

using System.Xml.Serialization;
using UnityEngine;

[Serializable]
public class APIS : BaseModel< APIS > {
	public IList< API > apis;
}

[Serializable]
public class API {
	public bool displayUnity;
	public string name;
	public string url;
	public IList< Param > param;
}

[Serializable]
public class Param {
	public string key;
	public string value;
	public string desc;
}
