/*
 * A SearchBar subtype that adds no members or behaviour.
 */
using Xamarin.Forms;

namespace PRIBETRO.App.Components
{
	public class SearchBarRenderer : SearchBar
	{

	}
}
