/*
 * LogToiOS has an empty body, so calls to it do nothing.
 */
using UnityEngine;

public class IOSPlugin : MonoBehaviour
{
    public static void LogToiOS(string logString, string stackTrace, LogType type)
    {
    }
    
}
