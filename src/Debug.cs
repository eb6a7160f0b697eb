/*
 * Provides Debug logging methods with empty bodies, so unqualified Debug calls from
 * global-namespace code compile but output nothing.
 */
using System;

public static class Debug {
	public static void Log(object message) {

	}

	public static void Log(params object[] obj) {
	
	}

	public static void LogWarning(params object[] obj) {
	
	}

	public static void LogError(params object[] obj) {
	
	}
	public static void LogWarningFormat(params object[] obj) {
	
	}

	public static void LogException(Exception e) {
	
	}
}
