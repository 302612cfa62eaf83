/*
 * Takes a WWW and its bytes, with the same shape as WWWResponce but as a separate type.
 */
using UnityEngine;

public delegate void WWWImageResponce(WWW www, byte[] responce);
