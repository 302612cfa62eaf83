/*
 * Three tests build a one-object scene and drive a GaugeController's bar width or a
 * CountUpTextMesh's text over time with UnityHost.RunFor and RunFrames. Scene resets the host and
 * runs a first frame, so each component has started before a value is set.
 */
using UnityEngine;
using Xunit;

public class TweenTests
{
	// A scene holding one object built by build; the first frame has run.
	static void Scene(System.Action build)
	{
		UnityHost.Reset();
		UnityHost.RegisterScene("UIScene", build);
		UnityHost.LoadFirstScene("UIScene");
		UnityHost.RunFrame();
	}

	// A gauge whose bar is 200 wide when full, as Menu_Face's experience and stamina gauges are.
	static GaugeController Gauge(out exSpriteBorder bar)
	{
		// The locals are filled by the build callback when the scene loads, then handed out.
		GaugeController gauge = null;
		exSpriteBorder sprite = null;
		Scene(() => {
			var g = Scenes.Obj("m_GaugeExp");
			sprite = Scenes.Add<exSpriteBorder>(Scenes.Obj("gaugeSprite", g));
			sprite.width = 200f;
			gauge = Scenes.Add<GaugeController>(g, "gaugeSprite", sprite);
		});
		bar = sprite;
		return gauge;
	}

	[Fact]
	public void TheGaugeBarShrinksEvenlyToItsValueAndReportsTheEndOnce()
	{
		exSpriteBorder bar;
		var gauge = Gauge(out bar);
		int finished = 0;

		// Tweening from full to 0.25 over one second: after 0.25 s the width is about 200 − 0.25 ×
		// 150 = 162.5, inside 155 to 170, and the callback has not run.
		gauge.SetValue(0.25f, 1f, () => finished++);
		UnityHost.RunFor(0.25f);

		// A quarter of the way from 200 to 50.
		Assert.InRange(bar.width, 155f, 170f);
		Assert.Equal(0, finished);

		// Well past the duration the width rests at 50 and the callback has run exactly once.
		UnityHost.RunFor(1f);

		Assert.Equal(50f, bar.width);
		Assert.Equal(1, finished);
	}

	[Fact]
	public void ANewGaugeValueStopsTheRunningTweenAndIsClampedToFull()
	{
		exSpriteBorder bar;
		var gauge = Gauge(out bar);

		gauge.SetValue(0f, 1f);
		UnityHost.RunFor(0.5f);
		// 3 is clamped to 1, so the bar ends at the full 200 and the unfinished tween to 0 no
		// longer pulls it down.
		gauge.SetValue(3f);
		UnityHost.RunFor(1f);

		Assert.Equal(200f, bar.width);
	}

	[Fact]
	public void ACountUpLabelCountsFromTheShownNumberToTheTarget()
	{
		TextMesh label = null;
		CountUpTextMesh counter = null;
		Scene(() => {
			label = Scenes.Add<TextMesh>(Scenes.Obj("m_LabelMoney"));
			counter = Scenes.Add<CountUpTextMesh>(label.gameObject, "label", label);
		});
		bool finished = false;

		// The first call, with no duration, shows 100 as the start of the count to 500; two frames
		// in, the label is at most 150.
		counter.SetValue(100);
		counter.SetValue(500, 1f, () => finished = true);
		UnityHost.RunFrames(2);

		Assert.InRange(int.Parse(label.text), 100, 150);

		UnityHost.RunFor(1f);

		Assert.Equal("500", label.text);
		Assert.True(finished);
	}
}
