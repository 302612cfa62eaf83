using UnityEngine;
using Xunit;

public class ModelTests
{
	// What HTTPRequest2 does with an answer of /user/my: parse it, then take the server date from it.
	static UserMyModel Answer(string json)
	{
		var model = JSONSerializer.Deserialize<UserMyModel>(json);
		model.UpdateCache();
		return model;
	}

	[Fact]
	public void TheUserAnswerGivesStaminaRecoveredSinceItsRefreshTimeCappedAtTheMaximum()
	{
		UnityHost.Reset();
		new GameObject("LocalCacheManager").AddComponent<LocalCacheManager>();
		const string my = "{\"my\":{\"id\":12,\"name\":\"Kai\",\"lv\":3,\"action\":3,\"maxAction\":10,\"refActionAt\":1700000000,\"recoveryMin\":5},";

		// 700 s after refActionAt with one point every 5 min: two whole points.
		var model = Answer(my + "\"sd\":1700000700}");

		Assert.Equal("Kai", model.my.name);
		Assert.Equal(5, model.my.CurrentAction);

		// Three hours later the 36 points recovered stop at maxAction.
		Assert.Equal(10, Answer(my + "\"sd\":1700010800}").my.CurrentAction);
	}

	[Fact]
	public void AnErrorCodeCountsOnlyWhereTheAnswerTypeExpectsItOrItIsShared()
	{
		// ERR_USER_INVALID_NAME is one of /user/my's own errors; ERR_MAINTENANCE is shared by every answer type.
		Assert.Equal(ErrorCode.ERR_USER_INVALID_NAME, JSONSerializer.Deserialize<UserMyModel>("{\"error\":[\"13002\",\"bad name\"]}").GetErrorCode());
		Assert.Equal(ErrorCode.ERR_MAINTENANCE, JSONSerializer.Deserialize<UserMyModel>("{\"error\":[\"1002\"]}").GetErrorCode());
		// ERR_GACHA_DRAW_LACK_GOLD belongs to another answer; 99999 is no code at all.
		Assert.Equal(ErrorCode.ERR_UNKNOWN, JSONSerializer.Deserialize<UserMyModel>("{\"error\":[\"7002\"]}").GetErrorCode());
		Assert.Equal(ErrorCode.ERR_UNKNOWN, JSONSerializer.Deserialize<UserMyModel>("{\"error\":[\"99999\"]}").GetErrorCode());
		// An answer type without a list knows not even the shared codes.
		Assert.Equal(ErrorCode.ERR_UNKNOWN, JSONSerializer.Deserialize<DummyModel>("{\"error\":[\"1002\"]}").GetErrorCode());
		Assert.Equal(ErrorCode.NON_ERROR, JSONSerializer.Deserialize<UserMyModel>("{\"error\":[],\"sd\":1700000000}").GetErrorCode());
	}
}
