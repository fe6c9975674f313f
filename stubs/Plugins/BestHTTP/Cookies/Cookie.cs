// Stand-in for the BestHTTP library: a cookie as the game sees it (it reads only Name).
namespace BestHTTP.Cookies
{
	public class Cookie
	{
		internal Cookie(string name, string value, string domain, string path)
		{
			this.Name = name;
			this.Value = value;
			this.Domain = domain;
			this.Path = path;
		}

		public string Name { get; private set; }

		public string Value { get; private set; }

		public string Domain { get; private set; }

		public string Path { get; private set; }
	}
}
