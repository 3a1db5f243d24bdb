/*
 * Empty class with only a parameterless constructor and no state.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using TORSATRA.Models;

namespace TORSATRA.Services
{
	public class MyRestClient
	{
		public MyRestClient()
		{
		}
	}
}
