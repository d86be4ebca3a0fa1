using System.CodeDom.Compiler;
using System.Diagnostics;
using CommunityToolkit.Maui.Core.Extensions;

namespace Microsoft.Maui.Controls;

/// <summary>
/// Animations that animate <see cref="Color"/> properties
/// </summary>
[GeneratedCode("CommunityToolkit.Maui.SourceGenerators.Generators.TextColorToGenerator", "1.0.0.0")]
[global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
static partial class ColorAnimationExtensions_SearchBar
{
	/// <summary>
	/// Interpolates the <see cref="ITextStyle.TextColor"/>
	/// from its current value to <paramref name="color"/> over the course of <paramref name="length"/> milliseconds.
	/// The interpolation is linear.
	/// </summary>
	/// <remarks>
	/// An element can only be animated by a single <see cref="ViewExtensions.TextColorTo"/> animation at a time.
	/// <para />
	/// Refer to the <see cref="https://learn.microsoft.com/en-us/dotnet/maui/user-interface/animation/simple#types-of-animations"> animation documentation</see> for more information on how to animate your visual elements.
	/// </remarks>
	/// <param name="element">The <see cref="ITextStyle"/> instance that should be animated.</param>
	/// <param name="color">The color to animate the <see cref="ITextStyle.TextColor"/> towards.</param>
	/// <param name="rate">The time in milliseconds between ticks.</param>
	/// <param name="length">The length of the animation in milliseconds.</param>
	/// <param name="easing">The easing function that actually interpolates the value. Defaults to <see cref="Easing.Linear"/></param>
	/// <param name="token">Cancellation token for cancelling the task</param>
	public static Task<bool> TextColorTo(this SearchBar element, Color color, uint rate = 16, uint length = 250, Easing? easing = null, CancellationToken token = default)
	{
		ArgumentNullException.ThrowIfNull(element);
		ArgumentNullException.ThrowIfNull(color);

        if(element is not SearchBar searchBar)
        {
			throw new ArgumentException($"Element must implement {nameof(ITextStyle)}", nameof(element));
        }

		if(searchBar.TextColor is null)
		{
			searchBar.TextColor = Colors.Transparent;
		}
        var animationCompletionSource = new TaskCompletionSource<bool>();

		try
		{
			var animation = new Animation();
			animation.Add(0, 1, CreateRedAnimation(element, color.Red));
			animation.Add(0, 1, CreateGreenAnimation(element, color.Green));
			animation.Add(0, 1, CreateBlueAnimation(element, color.Blue));
			animation.Add(0, 1, CreateAlphaAnimation(element, color.Alpha));
			animation.Commit(element, nameof(TextColorTo), rate, length, easing, (_, _) => animationCompletionSource.SetResult(true));
		}
		catch (ArgumentException aex)
		{
			Trace.WriteLine($"{aex.GetType().Name} thrown in {typeof(ColorAnimationExtensions_SearchBar).FullName}: {aex.Message}");
			animationCompletionSource.SetResult(false);
		}
		return animationCompletionSource.Task.WaitAsync(token);
	}

	internal static Animation CreateRedAnimation(SearchBar element, float targetRed)
        => new(v => element.TextColor = element.TextColor.WithRed(v), element.TextColor.Red, targetRed);
	internal static Animation CreateGreenAnimation(SearchBar element, float targetGreen)
        => new(v => element.TextColor = element.TextColor.WithGreen(v), element.TextColor.Green, targetGreen);
	internal static Animation CreateBlueAnimation(SearchBar element, float targetBlue)
        => new(v => element.TextColor = element.TextColor.WithBlue(v), element.TextColor.Blue, targetBlue);
	internal static Animation CreateAlphaAnimation(SearchBar element, float targetAlpha)
        => new(v => element.TextColor = element.TextColor.WithAlpha((float)v), element.TextColor.Alpha, targetAlpha);
}

/// <summary>
/// Animations that animate <see cref="Color"/> properties
/// </summary>
[GeneratedCode("CommunityToolkit.Maui.SourceGenerators.Generators.TextColorToGenerator", "1.0.0.0")]
[global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
static partial class ColorAnimationExtensions_TimePicker
{
	/// <summary>
	/// Interpolates the <see cref="ITextStyle.TextColor"/>
	/// from its current value to <paramref name="color"/> over the course of <paramref name="length"/> milliseconds.
	/// The interpolation is linear.
	/// </summary>
	/// <remarks>
	/// An element can only be animated by a single <see cref="ViewExtensions.TextColorTo"/> animation at a time.
	/// <para />
	/// Refer to the <see cref="https://learn.microsoft.com/en-us/dotnet/maui/user-interface/animation/simple#types-of-animations"> animation documentation</see> for more information on how to animate your visual elements.
	/// </remarks>
	/// <param name="element">The <see cref="ITextStyle"/> instance that should be animated.</param>
	/// <param name="color">The color to animate the <see cref="ITextStyle.TextColor"/> towards.</param>
	/// <param name="rate">The time in milliseconds between ticks.</param>
	/// <param name="length">The length of the animation in milliseconds.</param>
	/// <param name="easing">The easing function that actually interpolates the value. Defaults to <see cref="Easing.Linear"/></param>
	/// <param name="token">Cancellation token for cancelling the task</param>
	public static Task<bool> TextColorTo(this TimePicker element, Color color, uint rate = 16, uint length = 250, Easing? easing = null, CancellationToken token = default)
	{
		ArgumentNullException.ThrowIfNull(element);
		ArgumentNullException.ThrowIfNull(color);

        if(element is not TimePicker timePicker)
        {
			throw new ArgumentException($"Element must implement {nameof(ITextStyle)}", nameof(element));
        }

		if(timePicker.TextColor is null)
		{
			timePicker.TextColor = Colors.Transparent;
		}
        var animationCompletionSource = new TaskCompletionSource<bool>();

		try
		{
			var animation = new Animation();
			animation.Add(0, 1, CreateRedAnimation(element, color.Red));
			animation.Add(0, 1, CreateGreenAnimation(element, color.Green));
			animation.Add(0, 1, CreateBlueAnimation(element, color.Blue));
			animation.Add(0, 1, CreateAlphaAnimation(element, color.Alpha));
			animation.Commit(element, nameof(TextColorTo), rate, length, easing, (_, _) => animationCompletionSource.SetResult(true));
		}
		catch (ArgumentException aex)
		{
			Trace.WriteLine($"{aex.GetType().Name} thrown in {typeof(ColorAnimationExtensions_TimePicker).FullName}: {aex.Message}");
			animationCompletionSource.SetResult(false);
		}
		return animationCompletionSource.Task.WaitAsync(token);
	}

	internal static Animation CreateRedAnimation(TimePicker element, float targetRed)
        => new(v => element.TextColor = element.TextColor.WithRed(v), element.TextColor.Red, targetRed);
	internal static Animation CreateGreenAnimation(TimePicker element, float targetGreen)
        => new(v => element.TextColor = element.TextColor.WithGreen(v), element.TextColor.Green, targetGreen);
	internal static Animation CreateBlueAnimation(TimePicker element, float targetBlue)
        => new(v => element.TextColor = element.TextColor.WithBlue(v), element.TextColor.Blue, targetBlue);
	internal static Animation CreateAlphaAnimation(TimePicker element, float targetAlpha)
        => new(v => element.TextColor = element.TextColor.WithAlpha((float)v), element.TextColor.Alpha, targetAlpha);
}
