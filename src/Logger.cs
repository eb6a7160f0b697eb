/*
 * Appends a timestamped block to a text file under Assets/Editor, rewriting the whole file on each
 * call.
 */
using System;
using System.Text;
using System.IO;

public class Logger
{
	private const string LogOutput = "Assets/Editor/CustomLog.txt";

	public static void Log(string logValue)
	{
		// read from File
		var logFileValue = string.Empty;
		if (!Directory.Exists(LogOutput))
			Directory.CreateDirectory(Path.GetDirectoryName(LogOutput));
		if (File.Exists(LogOutput))
			logFileValue = File.ReadAllText(LogOutput);
		// Write on Text
		var sb = new StringBuilder();
		// Earlier content is read back and rewritten, so each call costs more as the file grows.
		sb.AppendLine(logFileValue);
		sb.AppendLine("--Logging Started--");
		sb.AppendLine(DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss"));
		sb.AppendLine(logValue);
		sb.AppendLine("--Logging Finishd--");
		File.WriteAllText(LogOutput, sb.ToString(), Encoding.UTF8);
	}

}
