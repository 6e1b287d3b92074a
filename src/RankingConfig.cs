/*
 * Bundles a layer, a position, a scale, a separate scale for the first entry and a global flag for
 * setting up a ranking. The constructor copies each argument into its matching field.
 */
using UnityEngine;

public struct RankingConfig
{
	public LayerMask		layer;
	public Vector3			position;
	public Vector3			scale;
	public Vector3			scaleFirst;
	public bool				isGlobal;

	public RankingConfig(LayerMask _layer, Vector3 _position, Vector3 _scale, Vector3 _scaleFirst, bool _isGlobal)
	{
		this.layer			= _layer;
		this.position		= _position;
		this.scale			= _scale;
		this.scaleFirst		= _scaleFirst;
		this.isGlobal		= _isGlobal;
	}
}
