using UnityEngine;

/// <summary>
/// For scripts that need optimizations that depend on the device tier.
/// </summary>
public interface ITieredOptimization
{
	/// <summary>
	/// Optimize for the low end devices.
	/// </summary>
	void LowEndOptimization();
	
	/// <summary>
	/// Optimize for the mid end devices.
	/// </summary>
	void MidEndOptimization();
	
	/// <summary>
	/// Optimize for the high end devices.
	/// </summary>
	void HighEndOptimization();
	
	/// <summary>
	/// Optimization specific to android low end devices. 
	/// </summary>
	void LowEndAndroidOptimization();
}
