// Glow pass used by GraphicsProxy.DrawScene: the scene is averaged over a cross of samples mag
// apart, and the average is drawn back over the scene.
float mag;
float alpha;
bool hirange;

sampler SceneSampler : register(s0);

float4 BloomPS(float2 uv : TEXCOORD0) : COLOR0
{
    float4 c = tex2D(SceneSampler, uv);
    c += tex2D(SceneSampler, uv + float2(mag, 0));
    c += tex2D(SceneSampler, uv - float2(mag, 0));
    c += tex2D(SceneSampler, uv + float2(0, mag));
    c += tex2D(SceneSampler, uv - float2(0, mag));
    c /= 5;
    if (!hirange)
        c = saturate(c);
    c.a *= alpha;
    return c;
}

technique Bloom
{
    pass P0
    {
        PixelShader = compile ps_2_0 BloomPS();
    }
}
