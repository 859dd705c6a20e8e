/*
 * JsonBase reply that adds the returned user as a string.
 */
using Xamarin.Forms;
using Newtonsoft.Json;

namespace PRIBETRO.App.Code
{
	public class JsonReturnGetUserGeneric : JsonBase
	{
		public string User { get; set; }
	}
}
