/*
 * Lists the ways a control can place an image relative to its text. The last two members name both
 * the image side and the opposite text side.
 */
using Xamarin.Forms;
using ALVITIA.Forms;
using ALVITIA.Framework;
using Java.Net;
using Java.IO;
using Android.Util;
using System.Collections.Immutable;
using ALVITIA.Standard;
using ALVITIA.DatabaseSchema;
using ALVITIA.Exceptions;
using ALVITIA.Standard.Exceptions;
using AFile = Java.IO.File;
using AView = Android.Views.View;
using ALVITIA.Models;
using System.Diagnostics.CodeAnalysis;

namespace ALVITIA.Controls {
	public enum ImageOrientation {
		ImageToLeft,
		ImageOnTop,
		ImageToRight,
		ImageOnBottom,
		ImageToLeftTextToRight,
		ImageToRightTextToLeft
	}
}
