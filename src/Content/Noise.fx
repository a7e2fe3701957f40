// Procedural value noise: five octaves on a lattice of unit cells, in eight looks.
float Frequency;
float4x4 Transforms[5];

struct VertexOut
{
    float4 Position : POSITION0;
    float2 TexCoord : TEXCOORD0;
};

/// Passes QuadFiller's clip-space position and texture coordinate through.
VertexOut PassThrough(float4 position : POSITION0, float2 texCoord : TEXCOORD0)
{
    VertexOut output;
    output.Position = position;
    output.TexCoord = texCoord;
    return output;
}

/// Pseudo-random value in [0, 1) for one lattice cell.
float Hash(float2 cell)
{
    return frac(sin(dot(cell, float2(12.9898, 78.233))) * Frequency);
}

/// The values of the cell's four corners, blended smoothly.
float Noise(float2 p)
{
    float2 cell = floor(p);
    float2 f = smoothstep(0, 1, frac(p));
    return lerp(lerp(Hash(cell), Hash(cell + float2(1, 0)), f.x), lerp(Hash(cell + float2(0, 1)), Hash(cell + 1), f.x), f.y);
}

/// Sum of the first count octaves, each weighted half the one before.
float Octaves(float2 texCoord, int count)
{
    float sum = 0;
    for (int i = 0; i < count; i++)
        sum += Noise(mul(float4(texCoord, 0, 1), Transforms[i]).xy) / exp2(i + 1);
    return sum;
}

float4 Noise1PS(float2 texCoord : TEXCOORD0) : COLOR0 { return float4(Octaves(texCoord, 1).xxx, 1); }
float4 Noise2PS(float2 texCoord : TEXCOORD0) : COLOR0 { return float4(Octaves(texCoord, 2).xxx, 1); }
float4 Noise3PS(float2 texCoord : TEXCOORD0) : COLOR0 { return float4(Octaves(texCoord, 3).xxx, 1); }
float4 Noise4PS(float2 texCoord : TEXCOORD0) : COLOR0 { return float4(Octaves(texCoord, 4).xxx, 1); }
float4 Noise5PS(float2 texCoord : TEXCOORD0) : COLOR0 { return float4(Octaves(texCoord, 5).xxx, 1); }

/// Heat from black through red and orange to yellow, hottest at the bottom of the screen.
float4 FirePS(float2 texCoord : TEXCOORD0) : COLOR0
{
    float heat = saturate(Octaves(texCoord, 5) * 2 - 1.3 + texCoord.y * 1.3);
    return float4(saturate(heat * 2), saturate(heat * 2 - 1), 0, 1);
}

/// Marble: bands across the screen, bent by the octave sum.
float4 StripePS(float2 texCoord : TEXCOORD0) : COLOR0
{
    float band = sin((texCoord.y + Octaves(texCoord, 5)) * 20) * 0.5 + 0.5;
    return float4(lerp(float3(0.25, 0.25, 0.3), float3(0.95, 0.95, 0.9), band), 1);
}

/// Height coloured like a map: deep and shallow water, shore, land, hills, snow.
float4 AtlasPS(float2 texCoord : TEXCOORD0) : COLOR0
{
    float height = Octaves(texCoord, 5);
    return height < 0.41 ? float4(0, 0.1, 0.45, 1) : height < 0.47 ? float4(0.1, 0.35, 0.75, 1)
        : height < 0.5 ? float4(0.9, 0.85, 0.55, 1) : height < 0.58 ? float4(0.2, 0.55, 0.15, 1)
        : height < 0.66 ? float4(0.45, 0.35, 0.2, 1) : 1;
}

technique Noise1 { pass P0 { VertexShader = compile vs_3_0 PassThrough(); PixelShader = compile ps_3_0 Noise1PS(); } }
technique Noise2 { pass P0 { VertexShader = compile vs_3_0 PassThrough(); PixelShader = compile ps_3_0 Noise2PS(); } }
technique Noise3 { pass P0 { VertexShader = compile vs_3_0 PassThrough(); PixelShader = compile ps_3_0 Noise3PS(); } }
technique Noise4 { pass P0 { VertexShader = compile vs_3_0 PassThrough(); PixelShader = compile ps_3_0 Noise4PS(); } }
technique Noise5 { pass P0 { VertexShader = compile vs_3_0 PassThrough(); PixelShader = compile ps_3_0 Noise5PS(); } }
technique Fire { pass P0 { VertexShader = compile vs_3_0 PassThrough(); PixelShader = compile ps_3_0 FirePS(); } }
technique Stripe { pass P0 { VertexShader = compile vs_3_0 PassThrough(); PixelShader = compile ps_3_0 StripePS(); } }
technique Atlas { pass P0 { VertexShader = compile vs_3_0 PassThrough(); PixelShader = compile ps_3_0 AtlasPS(); } }
