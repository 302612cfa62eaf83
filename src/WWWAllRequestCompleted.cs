/*
 * Callback receiving all WWW results, where error_code is ErrorCode.NON_ERROR when omitted.
 */
using System.Collections.Generic;
using UnityEngine;

public delegate void WWWAllRequestCompleted(List<WWW> results, ErrorCode error_code = ErrorCode.NON_ERROR);
