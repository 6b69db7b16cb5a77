namespace Xamarin.CommunityToolkit.Initializer
{
	/// <summary>
	/// Don't use, it's just for activate the initializer.
	/// </summary>
	sealed class XCTInitCaller
	{
		public void CallInit()
		{
			Helpers.XCT.Init();
		}
	}
}
