// Point-sprite particles for Common.ParticleSystem: each vertex carries its start position,
// velocity, a random colour and its birth time, and the shader moves, sizes and fades it.
float4x4 View;
float4x4 Projection;
float ViewportHeight;
float CurrentTime;
float Duration;
float DurationRandomness;
float3 Gravity;
float EndVelocity;
float4 MinColor;
float4 MaxColor;
float2 RotateSpeed;
float2 StartSize;
float2 EndSize;
texture Texture;

sampler Sampler = sampler_state { Texture = (Texture); };

struct VertexOut
{
    float4 Position : POSITION0;
    float Size : PSIZE0;
    float4 Color : COLOR0;
};

VertexOut ParticleVS(float3 position : POSITION0, float3 velocity : NORMAL0,
                     float4 random : COLOR0, float time : TEXCOORD0)
{
    VertexOut output;
    float age = (CurrentTime - time) * (1 + random.x * DurationRandomness);
    float t = saturate(age / Duration);
    float speed = length(velocity);
    float travelled = speed * (t * Duration) * (1 + (EndVelocity - 1) * t / 2);
    float3 moved = position + normalize(velocity + 0.0001) * travelled + Gravity * age * t;
    output.Position = mul(mul(float4(moved, 1), View), Projection);
    output.Size = lerp(lerp(StartSize.x, StartSize.y, random.y), lerp(EndSize.x, EndSize.y, random.z), t)
        * Projection._m11 / output.Position.w * ViewportHeight / 2;
    output.Color = lerp(MinColor, MaxColor, random.w);
    output.Color.a *= t * (1 - t) * 6.7;
    return output;
}

float4 ParticlePS(float2 uv : TEXCOORD0, float4 color : COLOR0) : COLOR0
{
    return tex2D(Sampler, uv) * color;
}

technique Particles
{
    pass P0
    {
        VertexShader = compile vs_2_0 ParticleVS();
        PixelShader = compile ps_2_0 ParticlePS();
    }
}
