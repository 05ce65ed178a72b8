/*
 * Runs a background pipeline that turns queued enciphered, compressed buffers back into plain data
 * and hands them to their sinks on the host's thread. AddDecompress copies the caller's bytes into
 * a request, pushes it onto a linked queue and signals an event. run wakes on that event, drains
 * the queue, deciphers and decompresses each request and pushes it onto a second queue.
 * HandleFinished empties that second queue from OnExcute once a frame, within a tick budget.
 * Decode requests have their own pair of queues, and FileWriter answers every asynchronous read
 * and write callback by releasing the file.
 */
using System;
using System.Collections.Generic;
using calrivio.Common;
using System.Runtime.InteropServices;

namespace calrivio.FileSystem
{
	/// <summary>
	/// Every callback, whether for success or failure, only releases the IAsyncFile it receives.
	/// The callbacks are virtual so a subclass can use the data or error first; an override that
	/// skips the base call has to release the file itself to keep that behavior.
	/// </summary>
	internal class FileWriter : IAsyncFileHandler
	{
		public FileWriter() { }
		~FileWriter() { }
		bool SaveFile(string name, byte[] data) {return false;}
		bool DelFile(string name) {return false;}

		/************************************************************************/
		/* Virtual Functions                                                    */
		/************************************************************************/
		public virtual void HandleReadSuccess(IAsyncFile file, UInt64 pos, byte[] data, int len, object userdata) 
		{
			file.Release();
		}

		public virtual void HandleWriteSuccess(IAsyncFile file, UInt64 pos, int len, object userdata) 
		{
			file.Release();
		}

		public virtual void HandleReadFailed(IAsyncFile file, UInt32 err, UInt64 pos, int expect_bytes, object userdata) 
		{
			file.Release();
		}

		public virtual void HandleWriteFailed(IAsyncFile file, UInt32 err, UInt64 pos, int len, object userdata) 
		{
			file.Release();
		}
	}

	/// <summary>
	/// Collects decode and decompress jobs and hands finished ones back to their sinks in
	/// HandleFinished, which bounds the time it spends per call. Decompress jobs are decrypted and
	/// decompressed by run on a thread of its own; OnExcute calls HandleFinished once a frame on
	/// the host's thread, through CoroutineManager.
	/// </summary>
	internal class CDecodeThread : Singleton< CDecodeThread >, IRunnable, IDecodeMnanger
	{
		/// <summary>
		/// Auto-reset, so one Set wakes run once. Several pushes made before the thread wakes
		/// collapse into a single signal, which is why run drains the whole queue on each wake-up.
		/// </summary>
		private System.Threading.AutoResetEvent m_event = new System.Threading.AutoResetEvent(false);

		/// <summary>
		/// HandleFinished delivers the decode requests it finds in m_finishList to their
		/// IMicroClientSink.
		/// </summary>
		private producer_consumer_queue< DECODE_REQ >	m_decodeList;
		private producer_consumer_queue< DECODE_REQ >	m_finishList;

		/// <summary>
		/// run is the only popper of m_decompressList and the only pusher of m_decompressedList,
		/// and HandleFinished is the only popper of m_decompressedList.
		/// </summary>
		private producer_consumer_queue< DECOMPRESS_REQ >	m_decompressList;
		private producer_consumer_queue< DECOMPRESS_REQ >	m_decompressedList;

		private FileWriter		m_FileWriter;
		private string			m_strDataDir;
		/// <summary>
		/// Volatile because it is read on the decode thread. run and OnExcute test it only at the
		/// top of their loops, so run stops after its next wake-up and OnExcute after its next
		/// frame.
		/// </summary>
		volatile bool			m_bEable;
		/// <summary>
		/// Maps the id that Utility.GetFileID gives for a path to that path's length; filled by
		/// AddDecode.
		/// </summary>
		Dictionary< UInt32, UInt32 >	m_reportList;

		public CDecodeThread() {
			m_bEable = true;
			m_decodeList = new producer_consumer_queue<DECODE_REQ>();
			m_finishList = new producer_consumer_queue<DECODE_REQ>();
			m_decompressList = new producer_consumer_queue<DECOMPRESS_REQ>();
			m_decompressedList = new producer_consumer_queue<DECOMPRESS_REQ>();
			m_reportList = new Dictionary<UInt32, UInt32>();
			m_FileWriter = new FileWriter();

			// As a background thread it does not keep the process alive; it starts before OnExcute
			// is scheduled.
			System.Threading.Thread thread = new System.Threading.Thread(run);
			thread.IsBackground = true;
			thread.Start();
			CoroutineManager.Instance.Start(OnExcute());
		}
		~CDecodeThread() {
			m_bEable = false;
			m_event.Close();
			m_event = null;
		}

		/// <summary>
		/// The decode thread: each decompress job is decrypted with the cipher in bits 12 to 15 of
		/// its flag and decompressed with the method in bits 8 to 11, then queued as finished.
		/// </summary>
		public void run() {
			while (m_bEable) {
				m_event.WaitOne();
				DECOMPRESS_REQ rq = new DECOMPRESS_REQ();
				while (m_decompressList.pop(ref rq)) {
					byte[] data = rq.pContent;
					// Example: flag 0x2300 gives cipher mask 2, which Encrypt.decrypt matches to
					// the table-mapping entry, and method 3 for Decompress. rq.seek is passed as
					// the cipher key, and an empty buffer skips deciphering.
					if ((rq.flag & 0xF000) != 0 && data.Length > 0) {
						Encrypt.decrypt(ref data, (UInt32)data.Length, rq.seek, (rq.flag & 0xF000) >> 12);
					}
					if ((rq.flag & 0x0F00) != 0) {
						System.IO.MemoryStream output = new System.IO.MemoryStream();
						// Presizing sets the stream's length to fLen before Decompress writes into
						// it.
						output.SetLength(rq.fLen);
						new Compress().Decompress(output, new System.IO.MemoryStream(data, 0, data.Length, false, true), (rq.flag & 0x0F00) >> 8);
						data = output.ToArray();
					}
					// A request with neither cipher nor method bits set passes through unchanged
					// and only moves to the finished queue.
					rq.pContent = data;
					m_decompressedList.push(rq);
				}
			}
		}

		public void release() 
		{
			m_bEable = false;
		}

		public void SetDataDir(string baseDir)
		{
			// The separator is appended unconditionally, so a baseDir that already ends in a
			// separator gets a doubled one.
			m_strDataDir = baseDir + "//";
		}

		public void AddReportInfo(string path) {
			// record file id.
			UInt32 id = Utility.GetFileID( path );
			// Dictionary.Add throws if two paths yield the same id, and that includes the same
			// path being reported twice.
			m_reportList.Add( id, (UInt32)path.Length );
		}

		public Dictionary< UInt32, UInt32 > GetReportInfo() {
			return m_reportList;
		}

		public void AddDecode(
			string path, byte[] pContent, IMicroClientSink sink, UInt32 userdata_1, UInt32 userdata_2, bool save = true, bool decompress = true) {
			DECODE_REQ req = new DECODE_REQ();
			req.name = path;
			req.sink = sink;
			// The content is copied, so the caller may reuse or change its buffer once this
			// returns.
			req.pContent = new byte[pContent.Length];
			req.userdata_1 = userdata_1;
			req.userdata_2 = userdata_2;
			req.bSave = save;
			req.bDecode = decompress;
			Buffer.BlockCopy(pContent, 0, req.pContent, 0, pContent.Length);

			m_decodeList.push(req);

			if (m_event!=null)
				if (m_decodeList.count()==0)
					m_event.Set();

			// The path is recorded after the request is queued, so an exception from AddReportInfo
			// leaves the request in the queue.
			AddReportInfo(path);
		}

		public void AddDecompress(IAsyncStreamSink sink, byte[] pContent, int cLen, int fLen, UInt32 flag, UInt32 seek, int userdata) {
			DECOMPRESS_REQ req = new DECOMPRESS_REQ();
			req.sink = sink;
			// The whole of pContent is copied. fLen becomes the output presize, and flag selects
			// the cipher and method that run applies.
			req.pContent = new byte[pContent.Length];
			req.fLen = (UInt32)fLen;
			req.seek = seek;
			req.flag = flag;
			req.userdata = userdata;
			Buffer.BlockCopy(pContent, 0, req.pContent, 0, pContent.Length);

			m_decompressList.push(req);

			// Set after the push so that run, once woken, finds the request. The null check covers
			// the finalizer having already closed the event.
			if (m_event!=null)
				m_event.Set();
		}

		public void HandleFinished() {

			// Both loops share this start tick, so a call stops after about 15 ticks and leaves
			// the rest for later frames. The check comes after each delivery, so each loop
			// delivers at least one item whenever its queue is non-empty, even if the first loop
			// used up the budget.
			int dwCur = Api.GetTickCount();
			DECODE_REQ req = new DECODE_REQ();

			while (m_finishList.pop(ref req)) {
				if (req.sink != null) {
					req.sink.OnGetFileData(req.name, req.pContent, req.userdata_1, req.userdata_2);
				}
                if (req.pContent != null)
                {
                    req.pContent = null;
                }

				if (Api.GetTickCount() - dwCur > 15)
					break;
			}

			DECOMPRESS_REQ rq = new DECOMPRESS_REQ();
			while(m_decompressedList.pop(ref rq)) {
				if (rq.sink != null) {
					// The decompressed bytes are wrapped in a CMemoryStream and passed to the sink
					// with the request's userdata.
					CMemoryStream buf = new CMemoryStream(rq.pContent);
					rq.sink.OnRequest(buf, rq.userdata);
				}

                if (rq.pContent != null)
                {
                    rq.pContent = null;
                }
                if (Api.GetTickCount() - dwCur > 15)
                    break;
			}
		}

		public bool DelFile(string name) {return false;}

		/// <summary>
		/// Scheduled by the constructor through CoroutineManager. Each step calls HandleFinished
		/// and yields until the next frame, and the loop ends once m_bEable is cleared.
		/// </summary>
		public System.Collections.IEnumerator OnExcute()
		{
			while (m_bEable) {
				HandleFinished();
				yield return null;
			}
		}
		public void OnCanceled() { }
		public bool CanCancel() { return false; }
	}

	/// <summary>
	/// Singly linked queue with a dummy head node. push links a node after m_pTail; pop moves
	/// m_pHead to its successor and returns that node's data, and the successor becomes the new
	/// dummy. push touches only the tail and pop only the head, so one pushing thread and one
	/// popping thread work on different ends, while producer_consumer_queue_ex makes several
	/// pushers or poppers take turns.
	/// </summary>
	internal class producer_consumer_queue<T>
	{
        public class NODE
        {
            public T data;
            public NODE next;
        }

		private NODE		m_pHead;
		private NODE		m_pTail;

		/// <summary>
		/// The counts are unsigned, so count() stays right across wrap-around: with pushes wrapped
		/// to 1 and pops at 4294967295, 1 - 4294967295 gives 2.
		/// </summary>
		volatile uint		m_nPushCount;
		volatile uint		m_nPopCount;

        /// <summary>
        /// A static field in a generic class, so there is one last-report tick per element type,
        /// shared by all queues of that type.
        /// </summary>
        private static uint s_dwTick = 0;

		public producer_consumer_queue() {
			m_nPushCount = m_nPopCount = 0;
			m_pHead = new NODE();
			m_pHead.next = null;
			m_pTail = m_pHead;
		}

		~producer_consumer_queue() {
			// Drains every remaining node before dropping the head and tail references.
			T t = default(T);
			while(pop(ref t));

			if (m_pHead != null) {
				m_pHead = null;
				m_pTail = null;
			}
		}

		public void push(T data) {
			NODE node = new NODE();
			node.data = data;
			node.next = null;
			m_pTail.next = node;
			m_pTail = node;
			m_nPushCount++;

			// Reports a backlog above 2048 items at most once per 10000 ticks per element type.
			// Above 10000 items it logs an error and otherwise a warning; for example, 5000
			// pending items give a warning.
			if ((m_nPushCount - m_nPopCount) > 2048 && Api.GetTickCount() - (long)s_dwTick > 10000)
			{
				s_dwTick = (uint)Api.GetTickCount();
				uint delta = m_nPushCount - m_nPopCount;
				if (delta > 10000)
					Help_Update.ErrorLn("Queue busying, count=" + delta + " type=" + Marshal.SizeOf(typeof(T)));
				else
					Help_Update.WarningLn("Queue busying, count=" + delta + " type=" + Marshal.SizeOf(typeof(T)));
			}
		}

		public bool pop(ref T data) {
			// When only the dummy node remains, pop returns false and leaves data untouched.
			if ( m_pHead.next != null ) {
				m_nPopCount++;
				NODE pNode = m_pHead;
				m_pHead = m_pHead.next;
				data = m_pHead.data;
				return true;
			}
			else
				return false;
		}

		public uint count() {
			return m_nPushCount - m_nPopCount;
		}

		public bool setName(string pstrName) {
			return false;
		}
		public string getName() {
			return "";
		}
	}

    /// <summary>
    /// Adds two spin locks so that several pushers, and separately several poppers, take turns. A
    /// pusher and a popper hold different locks and can run at the same time.
    /// </summary>
    internal class producer_consumer_queue_ex<T> : producer_consumer_queue<T>
    {
        private int m_nReadBlock;	// acquire_read_permission.
        private int m_nWriteBlock;	// acquire_write_permission.

        public producer_consumer_queue_ex()
        {
            m_nReadBlock = 0;
            m_nWriteBlock = 0;
        }

        public bool push_ex(T data)
        {
            if (acquire_write_permission())
            {
                push(data);
                release_write_permission();
                return true;
            }
            else
                return false;
        }

        public bool pop_ex(ref T data)
        {
            // Checked before locking, so an empty queue returns false without waiting for the read
            // lock.
            if (count() == 0)
                return false;

            if (acquire_read_permission())
            {
                bool b = pop(ref data);
                release_read_permission();
                return b;
            }
            else
                return false;
        }

        public bool acquire_read_permission()
        {
            // Atomically flips the flag from 0 to 1 and sleeps 1 ms between failed tries. It
            // returns only once the lock is held, so it always returns true and push_ex and pop_ex
            // never take their false branch from it.
            while (System.Threading.Interlocked.CompareExchange(ref m_nReadBlock, 1, 0) != 0)
            {
                System.Threading.Thread.Sleep(1);
            }
            return true;
        }

        public void release_read_permission()
        {
            // A plain store of 0 lets the next waiter's CompareExchange succeed; only the thread
            // that holds the lock should call it.
            m_nReadBlock = 0;
        }

        public bool acquire_write_permission()
        {
            while (System.Threading.Interlocked.CompareExchange(ref m_nWriteBlock, 1, 0) != 0)
            {
                System.Threading.Thread.Sleep(1);
            }
            return true;
        }

        public void release_write_permission()
        {
            m_nWriteBlock = 0;
        }
    }
}
