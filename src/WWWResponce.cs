/*
 * Takes a WWW and its response bytes, and is not interchangeable with WWWImageResponce.
 */
using UnityEngine;

public delegate void WWWResponce(WWW www, byte[] responce);
