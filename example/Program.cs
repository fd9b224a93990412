// The example does the host's part on the Unity stand-in (textures, a sprite sheet
// under a Resources path, a sprite renderer, a render texture) and calls each method once,
// writing each result into OUTDIR.
using System;
using System.IO;
using BRAVEBEX.Functions;
using UnityEngine;

if (args.Length != 1)
{
    Console.Error.WriteLine("usage: dotnet run --project example -- OUTDIR");
    return 1;
}
string outDir = Directory.CreateDirectory(args[0]).FullName;
string Out(string name)
{
    string path = Path.Combine(outDir, name);
    Console.WriteLine(path);
    return path;
}

// A 32x32 picture: a sky-blue background, a white square outline from 8 to 23, red inside it,
// and a yellow bar at the bottom left.
Texture2D Picture()
{
    Texture2D picture = new Texture2D(32, 32);
    for (int y = 0; y < 32; y++)
        for (int x = 0; x < 32; x++)
        {
            bool inside = x > 8 && x < 23 && y > 8 && y < 23, outline = x >= 8 && x <= 23 && y >= 8 && y <= 23;
            picture.SetPixel(x, y, inside ? new Color(0.9f, 0.1f, 0.1f) : outline ? new Color(1, 1, 1)
                : y < 4 && x < 16 ? new Color(1, 0.9f, 0) : new Color(0.4f, 0.7f, 1));
        }
    picture.Apply();
    return picture;
}

Texture2D source = Picture();
source.RotateClockwise90().SaveToPNG(Out("rotate-clockwise-90.png"));
source.RotateCounterclockwise90().SaveToPNG(Out("rotate-counterclockwise-90.png"));
source.Rotate180().SaveToPNG(Out("rotate-180.png"));
source.SaveToTGA(Out("picture.tga"));
source.SaveToPNG(Out("picture.png"));
source.SaveToJPG(Out("picture.jpg"));

Texture2D lightmap = Picture();
lightmap.SetPixels(Array.ConvertAll(lightmap.GetPixels(), c => new Color(c.r, c.g, c.b, 0.2f)));
lightmap.ConvertLightmapToMobile();
lightmap.SaveToPNG(Out("lightmap-mobile.png"));

Texture2D area = Picture();
area.FloodFillArea(0, 31, new Color(0.2f, 0.8f, 0.2f));
area.Apply();
area.SaveToPNG(Out("flood-fill-area.png"));

Texture2D border = Picture();
border.FloodFillBorder(0, 31, new Color(0.2f, 0.8f, 0.2f), new Color(1, 1, 1));
border.Apply();
border.SaveToPNG(Out("flood-fill-border.png"));

// The picture as a sprite sheet of four 16x16 sprites, as the engine's importer would slice it.
for (int i = 0; i < 4; i++)
    Resources.Add("Graphics/Hero/Crouch1", Sprite.Create(source, new Rect(i % 2 * 16, i / 2 * 16, 16, 16), new Vector2(0.5f, 0.5f)));
Sprite sprite = TextureUtility.GetSpriteFromSheet("Graphics/Hero/Crouch1_2");
sprite.ToTexture().SaveToPNG(Out("sprite.png"));
sprite.ToTexture(sprite.textureRect).SaveToPNG(Out("sprite-rect.png"));

foreach (TextureUtility.OptionsFilter filter in Enum.GetValues<TextureUtility.OptionsFilter>())
    source.ApplyFilter(filter, 1.2f, 1.5f, 1.1f).SaveToPNG(Out($"filter-{filter}.png"));
sprite.ApplyFilter(TextureUtility.OptionsFilter.Sepia, 1, 1, 1).SaveToPNG(Out("sprite-filter-sepia.png"));

SpriteRenderer renderer = new SpriteRenderer { sprite = sprite };
renderer.ApplyFilter(TextureUtility.OptionsFilter.Grayscale, 1, 1, 1);
((Texture2D)renderer.material.mainTexture).SaveToPNG(Out("sprite-renderer-grayscale.png"));

RenderTexture renderTexture = new RenderTexture(64, 64, 24);
Graphics.Blit(source, renderTexture);
renderTexture.ToTexture2D().SaveToPNG(Out("render-texture-snapshot.png"));
renderTexture.SaveToPNG(Out("render-texture.png"));
return 0;
