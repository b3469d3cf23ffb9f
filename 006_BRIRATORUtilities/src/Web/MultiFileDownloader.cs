using System;
using System.Collections;
using System.Collections.Specialized;
using System.Net;

namespace BRIRATOR.Utilities.Web
{
	/// <summary>
	/// MultiFileDownloader is a download class that downloads a file to memory.
	/// It will use HTTP ranges to download a file simultaneously from multiple mirrors, one segment per mirror.
	/// When a segment's source fails the segment becomes an orphan and is downloaded again from a source whose segment has finished,
	/// or, when no segment is left reading, from a source that is still good.
	/// When your server returns a file size of 0 it will fire the Finished event without downloading.
	/// When the download threads finish it will fire the Finished event
	/// The Data property can be accessed to get the file bytes (merged buffers of all threads) this property is empty when MultiGet is Downloading (use <see cref="Status" />)
	/// The <see cref="Progress" /> property can be accessed to get the progress toward completion, it is 0 when MultiGet is not Downloading (use Status)
	/// </summary>
	[Serializable]
	public class MultiFileDownloader
	{
		/// <summary>
		/// Carries the request and the index of its segment through BeginGetResponse so the
		/// callback knows which segment's stream to attach.
		/// </summary>
		private class ResponseState
		{
			public HttpWebRequest Request;
			public int Segment;
		}

		[Serializable]
		private class SegmentCollection : System.Collections.CollectionBase
		{
			public Segment this[int index]
			{
				get
				{
					return (Segment)this.List[index];
				}
				set
				{
					this.List[index] = value;
				}
			}

			public void Add( Segment segment )
			{
				this.List.Add( segment );
			}
		}

		/// <summary>
		/// One byte range [Begin, End] of the file, downloaded from Source; received bytes
		/// accumulate in Buffer one boxed byte at a time.
		/// </summary>
		[Serializable]
		private class Segment
		{
			private long m_begin;
			private long m_end;
			private byte[] m_tmpBuffer;
			private ArrayList m_buffer;
			private System.IO.Stream m_stream;
			private int m_bytesPerSec;
			private string m_source;

			public long Begin
			{
				get
				{
					return m_begin;
				}
				set
				{
					m_begin = value;
				}
			}

			public long End
			{
				get 
				{ 
					return m_end;
				}
				set
				{
					m_end = value;
				}
			}
			
			public byte[] TempBuffer
			{
				get
				{
					return this.m_tmpBuffer;
				}
				set 
				{ 
					m_tmpBuffer = value;
				}
			}
			
			public ArrayList Buffer
			{
				get 
				{ 
					return m_buffer;
				}
				set 
				{ 
					m_buffer = value;
				}
			}
			
			public byte[] Data
			{
				get 
				{
					if (m_buffer.Count > 0)
						return (byte[])m_buffer.ToArray( typeof( byte ) );
					else
						return new byte[] { };
				}
			}
			
			public System.IO.Stream Stream
			{
				get 
				{ 
					return m_stream;
				}
				set 
				{ 
					m_stream = value;
				}
			}
			
			public int BytesPerSec
			{
				get 
				{ 
					return m_bytesPerSec;
				}
				set 
				{ 
					m_bytesPerSec = value;
				}
			}
			
			public string Source
			{
				get 
				{ 
					return m_source;
				}
				set 
				{ 
					m_source = value;
				}
			}
			
			/// <summary>
			/// A segment counts as downloading only while it holds a live stream; a finished
			/// segment has its stream set to Stream.Null, which is treated as not downloading.
			/// </summary>
			public bool IsDownloading
			{
				get 
				{
					return m_stream != System.IO.Stream.Null && m_stream != null;
				}
			}
			
			/// <summary>
			/// Integer division: with Begin 0, End 1000 and 250 bytes buffered, this gives 25, not
			/// 25.0.
			/// </summary>
			public double Progress
			{
				get 
				{
					return 100 * m_buffer.Count / (m_end - m_begin);
				}
			}
		}

		/// <summary>
		/// Each BeginRead fills at most this many bytes before the callback appends them to the
		/// segment buffer.
		/// </summary>
		public const int TempBufferSize = 1024;
		//TempBuffer is the buffer used when each NetworkStream.Read() call is called

		private StringCollection m_sources;
		private StringCollection m_ignore;
		private long m_fileSize;
		private SegmentCollection m_segments;
		private ArrayList m_orphans;
		private DownloaderStatus m_status;
		private ArrayList m_data;

		#region Properties
			public StringCollection Sources
			{
				get 
				{ 
					return m_sources; 
				}
				set
				{
					if (m_status != DownloaderStatus.Ready)
						throw new InvalidOperationException( "Cannot change sources after downloading has begun." );

					m_sources = value;
				}
			}

			public DownloaderStatus Status
			{
				get 
				{ 
					return m_status; 
				}
			}

			/// <summary>
			/// The merged bytes are only handed out once status is back to Ready; during a download
			/// this is empty even if segments hold data.
			/// </summary>
			public byte[] Data
			{
				get 
				{
					if ( m_data.Count > 0 && m_status == DownloaderStatus.Ready )
						return (byte[])m_data.ToArray( typeof( byte ) );
					else
						return new byte[] { };
				}
			}

		
			/// <summary>
			/// Sums bytes across all segments, so 512 of 2048 bytes gives 25; the result is an
			/// integer percentage because the division is done on longs.
			/// </summary>
			public double Progress
			{
				get 
				{
					if (m_status != DownloaderStatus.Ready)
					{
						long nProgress = 0;

						foreach (Segment segment in m_segments)
							nProgress += segment.Buffer.Count;	//Calculate all segment progress to find the total progress

						return 100 * nProgress / m_fileSize;
					}
					else
						return 0;	//Doesn't make sense to calculate the progress when the downloader is NOT downloading
				}
			}
			
			public long FileSize
			{
				get 
				{ 
					return m_fileSize; 
				}
			}

		#endregion

		public MultiFileDownloader()
		{
			m_ignore = new StringCollection();
			m_sources = new StringCollection();
			m_segments = new SegmentCollection();
			m_orphans = new ArrayList();
			m_status = DownloaderStatus.Ready;
			m_data = new ArrayList();
			m_fileSize = 0;
		}

		/// <summary>
		/// Closes any open response streams when the object is collected, so an abandoned download
		/// does not keep network streams open.
		/// </summary>
		~MultiFileDownloader()	//Destructor
		{
			Stop();
		}

		/// <summary>
		/// Moving a source into the ignore list also shrinks Sources, which changes how many
		/// segments a later Download creates.
		/// </summary>
		private void Ignore( string source )
		{
			m_ignore.Add( source );
			m_sources.Remove( source );
		}

		private bool IsDownloading()
		{
			foreach( Segment segment in m_segments )
				if ( segment.IsDownloading )
					return true;

			return false;
		}

		/// <summary>
		/// Runs once a range request answers: attaches the response stream to the segment and
		/// starts reading. On failure the source is dropped and the segment queued as an orphan, so
		/// a later finished segment can fetch its range from its own mirror.
		/// </summary>
		private void GetResponseCallback( IAsyncResult iar )
		{
			ResponseState state = (ResponseState)iar.AsyncState;
			HttpWebResponse response;
			bool bDoCatch = false;

			try
			{
				response = (HttpWebResponse)state.Request.EndGetResponse( iar );	//EndGetResponse returns an HttpWebResponse if its from a HTTP request
				m_segments[state.Segment].Stream = response.GetResponseStream();	//Assign a network stream to use with segment state.Segment
				m_segments[state.Segment].Stream.BeginRead( m_segments[state.Segment].TempBuffer, 0, m_segments[state.Segment].TempBuffer.Length, new AsyncCallback( DownloadCallback ), state.Segment ); //Start the download for that segment 
			}
			catch
			{
				bDoCatch = true;
			}
			finally
			{
				if (bDoCatch)	//The above code didn't succeed
				{
					//The source for this segment is dead
					Ignore( m_segments[state.Segment].Source );	//The source is dead - do not download from it later, we will use other available sources
					
					m_segments[state.Segment].Source = string.Empty;
					lock ( m_orphans )
					{
						m_orphans.Add( state.Segment );			//Tell the downloader that this segment could not be downloaded, and we will use another thread to download
																//the remaining bytes of this segment (the segment is now an orphan - waiting for someone else to adopt him)
																//Orphan := a child whose parents are dead, I'll wait for someone to adopt him. :) 

						// With no other segment left reading, none ends to adopt the orphan: a source that is still good fetches its range now.
						if ( !IsDownloading() && m_sources.Count > 0 )
							AdoptOrphan( m_sources[0] );
					}
				}
			}
		}

		private void DownloadCallback( IAsyncResult iar )
		{
			// The async state is the index of the segment the read was started on, not a
			// ResponseState.
			int seg = (int)iar.AsyncState;
			int nReadlen = 0;

			try
			{
				nReadlen = m_segments[seg].Stream.EndRead( iar );
			}
			catch ( Exception )
			{
			}

			// Stop closes the streams under pending reads: such a read ends here quietly, and
			// Resume asks again for the bytes not yet buffered. A read that fails otherwise ends
			// like the stream, short of its range.
			if ( m_status == DownloaderStatus.Stopped )
			{
				m_segments[seg].Stream.Close();
				return;
			}

			if ( nReadlen > 0 )
			{
				for ( int a = 0; a < nReadlen; a++ )
					m_segments[seg].Buffer.Add( m_segments[seg].TempBuffer[a] );

				// Fires on every chunk, from the thread pool thread that completed the read.
				FireProgressEvent();

				// When paused or stopped no new read is issued; Resume restarts reads later.
				// Each segment reads its own stream, one read at a time.
				if ( m_status == DownloaderStatus.Downloading )
				{
					m_segments[seg].Stream.BeginRead( m_segments[seg].TempBuffer, 0, m_segments[seg].TempBuffer.Length, new AsyncCallback( DownloadCallback ), seg );
				}
			}
			else //if it is the end of the stream
			{
				// Segments can end at once on two threads: one at a time marks its end and adopts an
				// orphan or checks whether all have ended, so the buffers are merged once, by the last.
				lock ( m_orphans )
				{
					m_segments[seg].Stream.Close();	//Close the finished NetworkStream

					// A source whose stream ends short of the range failed mid-read: like a failed request,
					// the segment becomes an orphan and the rest of its range comes from another source.
					if ( m_segments[seg].Begin + m_segments[seg].Buffer.Count <= m_segments[seg].End )
					{
						Ignore( m_segments[seg].Source );
						m_segments[seg].Source = string.Empty;
						m_segments[seg].Stream = null;
						m_orphans.Add( seg );
						if ( !IsDownloading() && m_sources.Count > 0 )
							AdoptOrphan( m_sources[0] );
						return;
					}

					m_segments[seg].Stream = System.IO.Stream.Null;

					//OK so we found a stream that just ended, so we also found a mirror that is most likely to be active and a potential adopting parent for an orphan :)
					// The orphan takes over the source of the segment that just ended, since that
					// mirror just served a full range.
					bool bIsFinished = !AdoptOrphan( m_segments[seg].Source );

					if ( bIsFinished ) //When all streams are completely finished (relax means no more work to do - no new requests - just continue on with finishing tasks)
					{
						// A segment whose request has not answered yet has no stream; only Stream.Null marks a finished one.
						foreach ( Segment segment in m_segments )
						{
							if ( segment.Stream != System.IO.Stream.Null )
							{
								bIsFinished = false;
								break;
							}
						}
					}

					//We are done no other threads!
					if ( bIsFinished )
					{
						// Segments are merged in index order, which matches byte order because ranges
						// were assigned in ascending order.
						MergeBuffers();

						m_status = DownloaderStatus.Ready;
					
						if ( Finished != null )
							Finished( this, EventArgs.Empty );
					}
				}
			}
		}

		/// <summary>
		/// Requests the range of the first orphan, if there is one, from the given source.
		/// </summary>
		/// <returns>True if an orphan was adopted</returns>
		private bool AdoptOrphan( string source )
		{
			if ( m_orphans.Count == 0 )
				return false;

			m_segments[(int)m_orphans[0]].Source = source;

			//Create a new request for the orphan's range on this mirror
			HttpWebRequest request = (HttpWebRequest)WebRequest.Create( m_segments[(int)m_orphans[0]].Source );
			// The orphan's range is requested from the bytes it buffered before its source failed on.
			request.AddRange( (int)m_segments[(int)m_orphans[0]].Begin + m_segments[(int)m_orphans[0]].Buffer.Count, (int)m_segments[(int)m_orphans[0]].End );
			ResponseState state = new ResponseState();
			state.Request = request;
			state.Segment = (int)m_orphans[0];
			m_orphans.RemoveAt( 0 );
			request.BeginGetResponse( new AsyncCallback( GetResponseCallback ), state );

			return true;
		}

		private void MergeBuffers()
		{
			//Merge the buffers of all segments to the data buffer
			
			m_data.Clear();
			
			// Segment buffers are cleared after copying so their bytes are held only once, in
			// m_data.
			for ( int x = 0; x < m_segments.Count; x++ )
				if ( m_segments[x].Buffer != null )
				{
					m_data.AddRange( m_segments[x].Buffer );
					m_segments[x].Buffer.Clear();
				}
		}

		private void FireProgressEvent()
		{
			if ( UpdateProgress != null )
				UpdateProgress( Progress );
		}

		#region Public methods

			/// <summary>
			/// Starts a new download from the sources in <see cref="Sources" /> to memory
			/// </summary>
			public void Download()
			{
				// Only one download at a time; a paused or stopped download must be resumed, not
				// restarted.
				if ( m_status != DownloaderStatus.Ready )
					throw new InvalidOperationException( "Download in progress." );

				if ( m_sources.Count == 0 )
					throw new InvalidOperationException( "No sources to download from." );

				m_fileSize = 0;

				HttpWebRequest request;
				StringCollection invalidSources = new StringCollection();

				//Find first valid source and the file size...
				foreach ( string s in m_sources )
				{
					try
					{
						request = (HttpWebRequest)WebRequest.Create( s );
						HttpWebResponse response = (HttpWebResponse)request.GetResponse();
						m_fileSize = response.ContentLength;
						response.Close();
						break;
					}
					catch
					{ //The source is invalid
						invalidSources.Add( s );
					}
				}

				//Remove all sources that are invalid...
				foreach ( string invalidSource in invalidSources )
					Ignore( invalidSource );

				//Every source is invalid...
				if ( m_fileSize == 0 )
				{
					//Nothing to download...
					m_data.Clear();

					if ( Finished != null )
						Finished( this, EventArgs.Empty );
				}
				else
				{
					if ( m_fileSize < 0 )
						throw new InvalidOperationException( "File size was detected as less than 0." );

					if ( m_sources.Count == 0 )
						throw new InvalidOperationException( "All sources are invalid" );

					//Calculate based on multiple segments!
					int nDivided = (int)Math.Ceiling( (double)( m_fileSize / m_sources.Count ) );
					m_segments.Clear();
					m_orphans.Clear();

					//Fill the segment collection with segments of nDivided size
					long nLastEnd = 0;
					// A small file with many sources needs fewer segments: none begins past its end.
					for ( int i = 0; i < m_sources.Count && nLastEnd < m_fileSize; i++ )
					{
						Segment segment = new Segment();
						
						segment.Begin = nLastEnd;

						// End is inclusive, so each range spans nDivided + 1 bytes; with 1000
						// bytes and 3 sources the ranges are 0-333, 334-667 and 668-999 after the
						// clamp.
						segment.End = segment.Begin + nDivided;
						if ( segment.End >= m_fileSize )
							segment.End = m_fileSize - 1;

						nLastEnd = segment.End + 1;
						
						segment.TempBuffer = new byte[ TempBufferSize ];
						segment.Buffer = new ArrayList();
						segment.Source = m_sources[i];

						m_segments.Add( segment );
					}

					// Status is Downloading before the first response arrives, so the first reads go on.
					m_status = DownloaderStatus.Downloading;

					//Start all segments aka threads!
					for ( int i = 0; i < m_segments.Count; i++ ) //Create a new thread/segment - that is just what a request is! - for each range and send it to get downloaded to memory...
					{ //the downloading is threaded when BeginGetResponse is complete (a new thread is created for downloading another range)
						request = (HttpWebRequest)WebRequest.Create( m_segments[i].Source );
						// The range bounds are cast to int, which limits ranges to offsets that
						// fit in an int.
						request.AddRange( (int)m_segments[i].Begin, (int)m_segments[i].End );
						ResponseState state = new ResponseState();
						state.Request = request;
						state.Segment = i;
						request.BeginGetResponse( new AsyncCallback( GetResponseCallback ), state );
					}
				}
			}

			/// <summary>
			/// Only changes status; the read loop sees it at the next completed chunk and does not
			/// issue another read.
			/// </summary>
			public void Pause()
			{
				m_status = DownloaderStatus.Paused;
			}

			/// <summary>
			/// Closing the response streams ends the reads; Resume then builds fresh range requests
			/// from each segment's buffered length.
			/// </summary>
			public void Stop()
			{
				if ( m_status == DownloaderStatus.Ready )
					return;

				m_status = DownloaderStatus.Stopped;
				//We don't use GetResponse from request because of the risk that the response is huge (when if you set MaximumResponseHeadersLen to infinit)
				//http://msdn.microsoft.com/library/default.asp?url=/library/en-us/cpref/html/frlrfsystemnetexceptionclasstopic.asp
				//Instead, we use Close on the ResponseStream of the HttpWebResponse
				//http://msdn.microsoft.com/library/default.asp?url=/library/en-us/cpref/html/frlrfSystemNetHttpWebResponseClassTopic.htm

				foreach( Segment segment in m_segments )
					if ( segment.Stream != System.IO.Stream.Null && segment.Stream != null )
						segment.Stream.Close();
			}
			
			public void Resume()
			{
				if ( m_status != DownloaderStatus.Downloading && m_status != DownloaderStatus.Ready )
				{
					bool isStop = ( m_status == DownloaderStatus.Stopped );

					m_status = DownloaderStatus.Downloading;
					
					for ( int i = 0; i < m_segments.Count; i++ )
					{
						//Don't re-add buffer orphans, nor segments that have finished their range...
						if ( m_orphans.Contains( i ) || m_segments[i].Stream == System.IO.Stream.Null )
							continue;

						//If the session was stopped we need to create a range request because Stop closed the response streams...
						if( isStop )
						{
							HttpWebRequest request = (HttpWebRequest)WebRequest.Create( m_segments[i].Source );
							// Continues from the bytes already buffered: a segment at 0-333 with
							// 100 bytes buffered asks for 100-333.
							request.AddRange( (int)m_segments[i].Begin + m_segments[i].Buffer.Count, (int)m_segments[i].End );
							ResponseState state = new ResponseState();
							state.Segment = i;
							state.Request = request;
							request.BeginGetResponse( new AsyncCallback( GetResponseCallback ), state ); //Create that thread again
						}
						else if( m_segments[i].IsDownloading ) //If the session was paused there are just sleeping threads waiting to read from the NetworkStream - Simply wake those up
						{
							m_segments[i].Stream.BeginRead( m_segments[i].TempBuffer, 0, m_segments[i].TempBuffer.Length, new AsyncCallback( DownloadCallback ), i );
						}
					}
				}
			}
		
		#endregion

		#region Static Methods

			/// <summary>
			/// Builds a downloader with the given sources and handler and starts it at once; the
			/// handler is attached before Download so an immediate Finished is not missed.
			/// </summary>
			public static MultiFileDownloader DownloadFile( EventHandler finished, params string[] sources )
			{
				MultiFileDownloader downloader = new MultiFileDownloader();
				for ( int i = 0; i < sources.Length; i++ )
					downloader.Sources.Add( sources[i] );

				downloader.Finished += finished;

				downloader.Download();

				return downloader;
			}

		#endregion

		#region Events

			public event EventHandler Finished;
			
			public event DownloaderEventHandler UpdateProgress;

		#endregion
	}
}
