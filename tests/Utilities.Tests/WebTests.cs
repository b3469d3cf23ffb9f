/*
 * End-to-end tests of the web utilities against the servers from WebHosts, plus unit tests of the
 * URL builder and the list item comparer. Send makes a single request without following redirects.
 * For an upload, it first fetches the page to copy its view state, then posts a multipart form
 * carrying the view state, the send button and the file. The downloader tests place a random file
 * in the mirror folder and point MultiFileDownloader at a mix of working, unreachable,
 * hand-written failing and rate-limited mirrors. They then check the assembled bytes, the status
 * and the progress events.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Web.UI.WebControls;
using BRIRATOR.Utilities.Web;
using BRIRATOR.Utilities.Web.UI.WebControls;
using Xunit;

public class WebTests : IClassFixture<WebHosts>
{
	private readonly WebHosts hosts;

	public WebTests(WebHosts hosts) { this.hosts = hosts; }

	private static string Send(string url, string cookie, string fileName, string contentType, byte[] file, out HttpWebResponse response)
	{
		HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
		// Redirects are not followed, so tests can see the 302 response itself.
		request.AllowAutoRedirect = false;
		request.Timeout = 60000;
		if (cookie != null) request.Headers["Cookie"] = cookie;
		if (file != null)
		{
			// The view state comes from a separate GET of the same URL, so the post reads as a
			// postback from the rendered page.
			string viewState = Regex.Match(Get(url), "id=\"__VIEWSTATE\" value=\"([^\"]*)\"").Groups[1].Value;
			string boundary = "b" + Guid.NewGuid().ToString("N");
			MemoryStream body = new MemoryStream();
			// The parts go in this order: view state, the send button's value, then the file part,
			// whose bytes follow this head.
			byte[] head = Encoding.ASCII.GetBytes("--" + boundary + "\r\nContent-Disposition: form-data; name=\"__VIEWSTATE\"\r\n\r\n" + viewState +
				"\r\n--" + boundary + "\r\nContent-Disposition: form-data; name=\"send\"\r\n\r\nSend\r\n--" + boundary +
				"\r\nContent-Disposition: form-data; name=\"upload\"; filename=\"" + fileName + "\"\r\nContent-Type: " + contentType + "\r\n\r\n");
			byte[] tail = Encoding.ASCII.GetBytes("\r\n--" + boundary + "--\r\n");
			body.Write(head, 0, head.Length);
			body.Write(file, 0, file.Length);
			body.Write(tail, 0, tail.Length);
			request.Method = "POST";
			request.ContentType = "multipart/form-data; boundary=" + boundary;
			using (Stream s = request.GetRequestStream()) body.WriteTo(s);
		}
		response = (HttpWebResponse)request.GetResponse();
		// The body is read to the end, and the response is left to the caller for its status,
		// headers and cookies.
		using (StreamReader reader = new StreamReader(response.GetResponseStream())) return reader.ReadToEnd();
	}

	private static string Get(string url)
	{
		HttpWebResponse response;
		return Send(url, null, null, null, null, out response);
	}

	/// <summary>
	/// Collapses each run of whitespace to one space, so assertions do not depend on the page's
	/// line breaks or indentation.
	/// </summary>
	private static string Squeeze(string html) { return Regex.Replace(html, "\\s+", " "); }

	[Fact]
	public void PageRendersTheControls()
	{
		string page = Squeeze(Get(hosts.Site + "Default.aspx"));

		Assert.Contains("<meta name=\"description\" content=\"BRIRATOR.Utilities example\" />", page);
		Assert.Contains("<iframe name=\"frame\" src=\"Scraped.html\" width=\"300px\" height=\"60px\">", page);
		Assert.Contains("<embed src=\"movie.swf\"", page);
		Assert.Contains("<span id=\"siv\"></span><script language=\"javascript\">document.all.siv.scrollIntoView();</script>", page);
		Assert.Contains("<option value=\"r\" style=\"color: red\"> red </option>", page);
		Assert.Contains("<option value=\"c\" title=\"round\"> circle </option>", page);
		// byText sorts by text ascending and byValueDesc by value descending; both give apple,
		// fig, pear, because the values run 3, 2, 1.
		Assert.Contains("<select name=\"byText\" id=\"byText\"> <option value=\"3\"> apple </option><option value=\"2\"> fig </option><option value=\"1\"> pear", page);
		Assert.Contains("id=\"byValueDesc\"> <option value=\"3\"> apple </option><option value=\"2\"> fig </option><option value=\"1\"> pear", page);
		// unsorted keeps the order the items were added, while byTextDesc reverses alphabetical
		// order.
		Assert.Matches("unsorted_0\">pear.*unsorted_1\">apple.*unsorted_2\">fig", page);
		Assert.Matches("byTextDesc_0\">pear.*byTextDesc_1\">fig.*byTextDesc_2\">apple", page);
		Assert.Matches("<td>Lovelace, Ada</td><td><table .*<i>engine</i>.*<i>notes</i>", page);
		Assert.Contains("<span class=\"skin\">Hello, <span id=\"ctl04_ctl00_name\">skinned world</span>!</span>", page);
		Assert.Contains("<span id=\"scrape\"><p id=\"scraped\">A page served on loopback.</p> </span>", page);
		// The page shows its own URL exactly as requested.
		Assert.Contains("<span id=\"self\">" + hosts.Site + "Default.aspx</span>", page);
	}

	[Fact]
	public void FileValidatorsAllowAndRefuseAPostedFile()
	{
		HttpWebResponse response;
		string allowed = Send(hosts.Site + "Default.aspx", null, "fine.txt", "text/plain", Encoding.ASCII.GetBytes("OK fine"), out response);
		// A small text file triggers no red validator message.
		Assert.DoesNotContain("color:Red", allowed);
		Assert.Single(Regex.Matches(allowed, "<option value=\"r\"").Cast<Match>()); // the list items are added on the first request only

		// 500 zero bytes, named .bin and posted with a binary content type, fail all four
		// validators at once.
		string refused = Send(hosts.Site + "Default.aspx", null, "big.bin", "application/octet-stream", new byte[500], out response);
		foreach (string message in new[] { "file too large", "extension refused", "content type refused", "contents refused" })
			Assert.Contains(message, refused);
	}

	[Fact]
	public void CheckNewRemembersTheLastVisitInACookie()
	{
		HttpWebResponse response;
		Assert.Contains("<span id=\"isNew\">True</span>", Send(hosts.Site + "Default.aspx", null, null, null, null, out response));
		// If the cookie was not parsed into the collection, its value is taken from the Set-Cookie
		// header instead.
		Cookie lastVisit = response.Cookies["LastVisit"] ?? new Cookie("LastVisit", Regex.Match(response.Headers["Set-Cookie"], "LastVisit=([^;]*)").Groups[1].Value);
		Assert.Matches("(?i)LastVisit=[^,]*; *expires=", response.Headers["Set-Cookie"]); // kept after the browser closes

		Assert.Contains("<span id=\"isNew\">False</span>", Send(hosts.Site + "Default.aspx", "LastVisit=" + lastVisit.Value, null, null, null, out response));
		// A cookie value that is not a date counts as a new visit.
		Assert.Contains("<span id=\"isNew\">True</span>", Send(hosts.Site + "Default.aspx", "LastVisit=not a date", null, null, null, out response));
	}

	[Fact]
	public void NavigateRedirectsAndRedirectReadsTheLocation()
	{
		HttpWebResponse response;
		// go=1 makes the page redirect, so it answers 302 Found.
		Send(hosts.Site + "Default.aspx?go=1&x=y", null, null, null, null, out response);
		Assert.Equal(HttpStatusCode.Found, response.StatusCode);

		// The target keeps x=y and adds page=2; the query order is not fixed, so it is sorted
		// before comparing.
		Uri target = Redirect.GetRedirectUri(new Uri(hosts.Site + "Default.aspx?go=1&x=y"));
		Assert.Equal(hosts.Site + "Default.aspx", target.GetLeftPart(UriPartial.Path));
		Assert.Equal(new[] { "page=2", "x=y" }, target.Query.TrimStart('?').Split('&').OrderBy(p => p));
		// A page that does not redirect gives null.
		Assert.Null(Redirect.GetRedirectUri(new Uri(hosts.Site + "Scraped.html")));
	}

	private MultiFileDownloader Start(byte[] file, out ManualResetEvent finished, out int[] progressEvents, params string[] mirrors)
	{
		// A GUID name keeps each test's file apart in the shared mirror folder.
		string name = Guid.NewGuid().ToString("N");
		File.WriteAllBytes(Path.Combine(hosts.Files, name), file);
		// The counter is a one-element array so the caller gets it through out, and the handler
		// can increment it with Interlocked from whichever thread raises the event.
		ManualResetEvent done = finished = new ManualResetEvent(false);
		int[] progress = progressEvents = new int[1];
		MultiFileDownloader downloader = new MultiFileDownloader();
		foreach (string mirror in mirrors) downloader.Sources.Add(mirror + name);
		downloader.Finished += delegate { done.Set(); };
		// Every reported progress value must lie between 0 and 100.
		downloader.UpdateProgress += delegate(double percent) { Assert.InRange(percent, 0, 100); Interlocked.Increment(ref progress[0]); };
		// Download returns before the transfer ends, so callers wait on finished.
		downloader.Download();
		return downloader;
	}

	[Fact]
	public void DownloadsOneFileFromMirrorsAndRefetchesTheSegmentsOfFailedMirrors()
	{
		byte[] file = new byte[1000001];
		// A fixed seed makes the file contents the same on every run.
		new Random(1).NextBytes(file);
		ManualResetEvent finished;
		int[] progress;
		MultiFileDownloader downloader = null;
		// A slow mirror: it answers its range request with 404 only once the other segments have ended.
		TcpListener slow = new TcpListener(IPAddress.Loopback, 0);
		slow.Start();
		Task slowMirror = Task.Run(async () =>
		{
			using (TcpClient client = await slow.AcceptTcpClientAsync())
			{
				StreamReader request = new StreamReader(client.GetStream());
				while (!string.IsNullOrEmpty(await request.ReadLineAsync())) { }
				// Waits until the downloader reaches 74 percent or 3000 × 10 ms = 30 seconds have
				// passed, then half a second more, before answering 404.
				for (int i = 0; i < 3000 && (downloader == null || downloader.Progress < 74); i++) await Task.Delay(10);
				await Task.Delay(500);
				byte[] notFound = Encoding.ASCII.GetBytes("HTTP/1.1 404 Not Found\r\nContent-Length: 0\r\nConnection: close\r\n\r\n");
				await client.GetStream().WriteAsync(notFound, 0, notFound.Length);
			}
		});
		// A mirror whose connection drops halfway through the range it was asked for.
		TcpListener dropping = new TcpListener(IPAddress.Loopback, 0);
		dropping.Start();
		Task droppingMirror = Task.Run(async () =>
		{
			using (TcpClient client = await dropping.AcceptTcpClientAsync())
			{
				StreamReader request = new StreamReader(client.GetStream());
				string line, range = null;
				while (!string.IsNullOrEmpty(line = await request.ReadLineAsync()))
					if (line.StartsWith("Range:")) range = line;
				// The two numbers in the Range header are the first and last byte; for example,
				// bytes=200000-399999 gives a length of 200000.
				int[] bounds = Regex.Match(range, "(\\d+)-(\\d+)").Groups.Cast<Group>().Skip(1).Select(g => int.Parse(g.Value)).ToArray();
				int length = bounds[1] - bounds[0] + 1;
				byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 206 Partial Content\r\nContent-Range: bytes " + bounds[0] + "-" + bounds[1] + "/" + file.Length +
					"\r\nContent-Length: " + length + "\r\n\r\n");
				await client.GetStream().WriteAsync(head, 0, head.Length);
				// Only half the promised length is sent before the connection closes, so this
				// range fails partway through.
				await client.GetStream().WriteAsync(file, bounds[0], length / 2);
			}
		});
		// Five sources: MirrorA, an unused port that refuses connections, the slow 404 mirror,
		// MirrorB, and the dropping mirror.
		downloader = Start(file, out finished, out progress, hosts.MirrorA, "http://127.0.0.1:" + Ports.FreePort() + "/",
			"http://127.0.0.1:" + ((IPEndPoint)slow.LocalEndpoint).Port + "/", hosts.MirrorB, "http://127.0.0.1:" + ((IPEndPoint)dropping.LocalEndpoint).Port + "/");

		Assert.True(slowMirror.Wait(60000) && droppingMirror.Wait(60000));
		slow.Stop();
		dropping.Stop();
		Assert.True(finished.WaitOne(60000));
		Assert.Equal(DownloaderStatus.Ready, downloader.Status);
		Assert.Equal(file.Length, downloader.FileSize);
		Assert.Equal(file, downloader.Data);
		// Only the two nginx mirrors remain, so the three failing sources have been removed from
		// Sources.
		Assert.Equal(2, downloader.Sources.Count);
		Assert.True(progress[0] > 0);
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void PausedOrStoppedDownloadsResume(bool stop)
	{
		// 3000000 bytes, with one mirror limited to 500 KB/s, keeps the transfer running long
		// enough to pause or stop it partway.
		byte[] file = new byte[3000000];
		new Random(2).NextBytes(file);
		ManualResetEvent finished;
		int[] progress;
		MultiFileDownloader downloader = Start(file, out finished, out progress, hosts.MirrorA, hosts.SlowMirror);

		// Waits at most 500 × 10 ms = 5 seconds for 75 percent.
		for (int i = 0; i < 500 && downloader.Progress < 75; i++) Thread.Sleep(10);
		if (stop) downloader.Stop(); // while the slow mirror's reads are pending and the other segment has finished
		else downloader.Pause();
		Thread.Sleep(500);
		// No progress events may arrive between 500 ms and 800 ms after the pause or stop.
		int at = progress[0];
		Thread.Sleep(300);
		Assert.Equal(at, progress[0]);
		Assert.Equal(stop ? DownloaderStatus.Stopped : DownloaderStatus.Paused, downloader.Status);
		// Data stays empty while a download is paused or stopped.
		Assert.Empty(downloader.Data);

		// Resume must complete with identical bytes whether the download was paused or stopped.
		downloader.Resume();
		Assert.True(finished.WaitOne(60000));
		Assert.Equal(file, downloader.Data);
	}

	[Fact]
	public void DownloadWithoutSourcesIsRefused()
	{
		// Download with no sources throws instead of starting.
		Assert.Throws<InvalidOperationException>(() => new MultiFileDownloader().Download());
	}
}

public class UrlTests
{
	[Fact]
	public void UrlBuilderReadsChangesAndWritesTheQueryString()
	{
		UrlBuilder url = new UrlBuilder("http://example.test/app/list.aspx?page=1&Sort=name&flag");

		// Query keys are found regardless of case, and a key without "=" reads as an empty string.
		Assert.Equal("1", url.QueryString["page"]);
		Assert.Equal("name", url.QueryString["sort"]);
		Assert.Equal(string.Empty, url.QueryString["flag"]);
		Assert.Equal("list.aspx", url.PageName);

		url.QueryString["page"] = "2";
		url.QueryString.Remove("flag");
		url.PageName = "detail.aspx";
		string written = string.Format("{0}", url);
		Assert.StartsWith("http://example.test/app/detail.aspx?", written);
		// The key is written back in lower case (Sort becomes sort), and flag is gone. Parameter
		// order is not fixed, so it is sorted before comparing.
		Assert.Equal(new[] { "page=2", "sort=name" }, new Uri(written).Query.TrimStart('?').Split('&').OrderBy(p => p));

		url.QueryString.Clear();
		// With no parameters left, no "?" is written.
		Assert.Equal("http://example.test/app/detail.aspx", url.ToString());
	}

	/// <summary>
	/// Minimal sort settings; the comparer reads them on every Compare, so changing owner changes
	/// the result.
	/// </summary>
	private class Sorted : ISortedListControl
	{
		public ListSortMode SortMode { get; set; }
		public ListSortDirection SortDirection { get; set; }
	}

	[Fact]
	public void ListItemComparerSortsByTextOrValueInEitherDirection()
	{
		ListItem a = new ListItem("apple", "2"), b = new ListItem("banana", "1");
		Sorted owner = new Sorted { SortMode = ListSortMode.Text };
		ListItemComparer comparer = new ListItemComparer(owner);

		// By text, apple comes before banana. By value, "2" comes after "1", and descending flips
		// that. Equal values compare as 0 whatever the text.
		Assert.True(comparer.Compare(a, b) < 0);
		owner.SortMode = ListSortMode.Value;
		Assert.True(comparer.Compare(a, b) > 0);
		owner.SortDirection = ListSortDirection.Desc;
		Assert.True(comparer.Compare(a, b) < 0);
		Assert.Equal(0, comparer.Compare(a, new ListItem("other", "2")));
	}
}
