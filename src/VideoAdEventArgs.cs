/*
 * Event arguments for video ad events; they carry no data.
 */
using System;

public class VideoAdEventArgs : EventArgs
{
}
