/*
 * Holds the saved progress of one download and reads or writes it as a four-line text file: total
 * size, file hash, done ranges, missing ranges. The data manager fills it through the setters and
 * calls Save; on resume it calls Load and takes the ranges from the getters. The range queues are
 * held by reference, never copied.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using calrivio.Common;

namespace calrivio.DownloadEngine
{
	public class DownloadTaskSetting
	{
		public DownloadTaskSetting()
		{
			m_nTotalSize = 0;
		}
		
		/// <summary>
		/// The two range queues are shared with the source, not duplicated.
		/// </summary>
		public DownloadTaskSetting(DownloadTaskSetting setting)
		{
			m_nTotalSize = setting.m_nTotalSize;
		    m_CompeleteRanges = setting.m_CompeleteRanges;
			m_UnDownloadRanges = setting.m_UnDownloadRanges;
			m_strFileHash = setting.m_strFileHash;
		}
		/// <summary>
		/// 载入进度文件: the lines Save writes (total size, file hash, done ranges, missing
		/// ranges). False when the file is absent or not of that form.
		/// </summary>
		public bool Load(string file)
		{
			if (!File.Exists(file))
				return false;
			try
			{
				string[] lines = File.ReadAllLines(file);
				// A missing line or a bad number throws and is caught below, so a short or damaged
				// file gives false; fields read before the failure stay changed.
				m_nTotalSize = UInt64.Parse(lines[0]);
				m_strFileHash = lines[1];
				m_CompeleteRanges = ParseRanges(lines[2]);
				m_UnDownloadRanges = ParseRanges(lines[3]);
				return true;
			}
			catch (Exception ex)
			{
				Help_Update.WarningLn("DownloadTaskSetting Load " + file + ": " + ex.Message);
				return false;
			}
		}

		/// <summary>
		/// 保存进度文件, the ranges in range_queue's own text form ("[pos,length],...").
		/// </summary>
		public bool Save(string file)
		{
			try
			{
				// A null hash or range queue is written as an empty line, so Load still finds four
				// lines.
				File.WriteAllLines(file, new string[] { m_nTotalSize.ToString(), m_strFileHash ?? "",
					m_CompeleteRanges == null ? "" : m_CompeleteRanges.to_string(),
					m_UnDownloadRanges == null ? "" : m_UnDownloadRanges.to_string() });
				return true;
			}
			catch (Exception ex)
			{
				Help_Update.ErrorLn("DownloadTaskSetting Save " + file + ": " + ex.Message);
				return false;
			}
		}

		private static range_queue ParseRanges(string text)
		{
			range_queue ranges = new range_queue();
			// Only bracketed pairs of digits count and anything else is skipped, so an empty line
			// gives an empty queue.
			foreach (Match m in Regex.Matches(text, @"\[(\d+),(\d+)\]"))
				ranges.Add(new range(UInt64.Parse(m.Groups[1].Value), UInt64.Parse(m.Groups[2].Value)));
			return ranges;
		}
        //获取完成部分
        public range_queue GetCompeletedRanges()
		{
			return m_CompeleteRanges;
		}
		//设置完成部分
        public void SetCompeletedRanges(range_queue CompleteRanges)
		{
			m_CompeleteRanges = CompleteRanges;
		}
        //获取未下载部分
		public range_queue GetUndownloadRanges()
		{
			return m_UnDownloadRanges;
		}
		//设置未下载部分
        public void SetUndownloadRanges(range_queue UnDownloadRanges)
		{
		    m_UnDownloadRanges = UnDownloadRanges;
		}
		//获取文件总大小
        public UInt64 GetTotalSize()
		{
			return m_nTotalSize;
		}
		//	设置文件总大小
        public void SetTotalSize(UInt64 nTotalSize)
		{
		    m_nTotalSize = nTotalSize;
		}
		//获取文件HASH
		public string GetFileHash()
		{
			return m_strFileHash;
		}

		public void SetFileHash(string szFileHash)
		{
			m_strFileHash = szFileHash;
		}

		private UInt64 m_nTotalSize;
		private range_queue m_CompeleteRanges;
		private range_queue m_UnDownloadRanges;
		private string m_strFileHash;
	}
}
