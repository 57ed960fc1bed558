using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Asks about assets kept on disk, which may be incomplete or expired.
/// </summary>
public interface ISwrveAssetController{

	/// <summary>
	/// Returns a array of all files from Swrve that we have locally on disk floating around.
	///  This is not guaranteed to be the entire list we can use at any one time.
	/// For instance we might not have been online.
	/// Different user segments may cause different assets to pop up.
	/// The list of available assets will also automatically expire after 24hrs.
	/// So we need to take that into account also.
	/// </summary>
	HashSet<string> GetAssetsOnDisk ();

	/// <summary>
	/// Test if an external asset (title/image) is in our cache that can be shown to the user right now.
	/// Returns true if the asset is present and not expired
	/// Returns false if asset was never downloaded or has expired (and possibly been deleted)
	/// </summary>
	bool IsAssetInCache (string asset);
}
