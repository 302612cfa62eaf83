/*
 * Generic base for serializable API response models, where T is the concrete subclass so Serialize
 * can hand itself to JSONSerializer as T. Errors arrive as a string list: the first entry is a
 * numeric code and an optional second entry is an encoded message. The accessors map that code
 * onto ErrorCode and fall back to ERR_UNKNOWN. UpdateCache stores the server date in
 * LocalCacheManager before a subclass's UpdateCacheImpl runs.
 */
using System;
using System.Collections.Generic;
using Message;

[Serializable]
public class BaseModel<T>: IErrorResponseModel where T:BaseModel<T> {
	public List<string> error;
	public List<string> clearCache;
	public string message;
	public Maintenance maintenance;
	public string update;
	// Model ID
	public int id;
	// APIに要求するユーザー暗号化キー
	public string uhkey;
	// Server date
	public int sd;

	public int serverDate {
		get {
			return sd;
		}
	}

	public string Serialize ()
	{
		return JSONSerializer.Serialize<T> (this as T);
	}

	public bool IsError ()
	{
		return (error != null && error.Count > 0);
	}

	public ErrorCode GetErrorCode ()
	{
		if (IsError()) {
			ErrorCode errorCode = ErrorCode.ERR_UNKNOWN;
			// Int32.Parse throws a FormatException if error[0] is not an integer string.
			int code = Int32.Parse(GetErrorNumber());
			// A code that is defined but not known for this model's runtime type still yields
			// ERR_UNKNOWN.
			if (Enum.IsDefined(typeof(ErrorCode), code) && IsKnownError((ErrorCode)code)) {
				errorCode = (ErrorCode)code;
			}
			return errorCode;
		} else {
			return ErrorCode.NON_ERROR;
		}
	}

	public string GetErrorNumber ()
	{
		if (IsError()) {
			return error [0];
		} else {
			return String.Empty;
		}
	}

	public string GetErrorMessage ()
	{
		if (IsError()) {
			if (error.Count > 1) {
				return GameString.DecodeString (error [1]);
			} else {
				return GameString.GetString(Client_error_msg.ERR_UNKNOWN);
			}
		} else {
			return string.Empty;
		}
	}

	public bool IsErrorHarmless ()
	{
		if (!IsError()) {
			return true;
		}
		
		ErrorCode errorCode = ErrorCode.ERR_UNKNOWN;
		int code = Int32.Parse(GetErrorNumber());
		// Unlike GetErrorCode, this does not check whether the code is known for this model type.
		if (Enum.IsDefined(typeof(ErrorCode), code)) {
			errorCode = (ErrorCode)code;
		}
		return APIModelErrorDefinition.IsHarmlessError(errorCode);
	}
	
	bool IsKnownError (ErrorCode errorCode)
	{
		return APIModelErrorDefinition.IsKnownError(this.GetType(), errorCode);
	}

	public void UpdateCache ()
	{
		ServerDateModel serverDateModel = new ServerDateModel (this.serverDate);
		LocalCacheManager.I.ServerDate = serverDateModel;
		// The server date is set and marked updated before the subclass hook runs.
		serverDateModel.Updated();
		UpdateCacheImpl();
	}
	
	protected virtual void UpdateCacheImpl () {

	}

	public virtual void Remove (int id)
	{
	}
}

[Serializable]
public class Maintenance
{
	public bool status;
	public string message;
	public Maintenance ()
	{
	}
}

public class DummyModel : BaseModel<DummyModel>{}
