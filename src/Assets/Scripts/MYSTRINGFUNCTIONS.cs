/*
 * Converts backslashes to newlines and counts lines, treating a backslash or a newline as a line
 * break.
 */
using UnityEngine;

public class MYSTRINGFUNCTIONS {

	public static string ApplySlashToNewLine (string slashed)
	{
		string s = "";
		for (int q=0;q<slashed.Length;q++)
		{
			if (slashed[q] == '\\') s+='\n';
			else s+=slashed[q];
		}
		return s;
	}
	
	public static int CountNewLinesSlash (string slashed)
	{
		// Starts at one, so an empty string counts as one line.
		int s = 1;
		for (int q=0;q<slashed.Length;q++)
		{
			if (slashed[q] == '\n' || slashed[q] == '\\') s++;
		}
		return s;
	}
}
