/// <summary>
/// Float-to-float curve; t =&gt; t * t fits it, turning 0.5 into 0.25.
/// </summary>
public delegate float Easer(float t);
