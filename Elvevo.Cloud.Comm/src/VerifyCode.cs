/*
 * Makes a four-character captcha string from a fixed alphabet and renders a code string as a PNG
 * with SkiaSharp, with random light noise lines under dark glyphs. The two methods share no state.
 * The text from CreateVerifyCode is what CreateImageOnPage draws.
 */
using System;
using SkiaSharp;

namespace Elvevo.Cloud.Comm
{
    /// <summary>
    /// 验证码
    /// </summary>
    public class VerifyCode
    {
        private const string Chars = "23456789ABCDEFGHJKLMNPQRSTUVWXYZ";

        /// <summary>
        /// 生成4位验证码文字
        /// </summary>
        public string CreateVerifyCode()
        {
            char[] code = new char[4];
            for (int i = 0; i < code.Length; i++)
                code[i] = Chars[Random.Shared.Next(Chars.Length)];
            return new string(code);
        }

        /// <summary>
        /// 把验证码画成PNG图片
        /// </summary>
        public byte[] CreateImageOnPage(string code)
        {
            // Width grows with the code at 24 pixels per character plus 16, so four characters
            // give a 112 by 40 image.
            using var bitmap = new SKBitmap(code.Length * 24 + 16, 40);
            using var canvas = new SKCanvas(bitmap);
            canvas.Clear(SKColors.White);
            using var font = new SKFont(SKTypeface.Default, 28);
            using var paint = new SKPaint { IsAntialias = true };
            for (int i = 0; i < 6; i++)
            {
                // Noise lines use channel values from 150 to 219, lighter than the text, so the
                // glyphs stay readable over them.
                paint.Color = new SKColor((byte)Random.Shared.Next(150, 220), (byte)Random.Shared.Next(150, 220), (byte)Random.Shared.Next(150, 220));
                canvas.DrawLine(Random.Shared.Next(bitmap.Width), Random.Shared.Next(40), Random.Shared.Next(bitmap.Width), Random.Shared.Next(40), paint);
            }
            for (int i = 0; i < code.Length; i++)
            {
                // Glyph channel values from 0 to 99 stay dark against the white background.
                paint.Color = new SKColor((byte)Random.Shared.Next(0, 100), (byte)Random.Shared.Next(0, 100), (byte)Random.Shared.Next(0, 100));
                // Each character is placed 24 pixels right of the previous one, starting at x 10.
                // y 31 is the baseline, which fits a 28-point glyph inside the 40-pixel height.
                canvas.DrawText(code[i].ToString(), 10 + i * 24, 31, font, paint);
            }
            using var image = SKImage.FromBitmap(bitmap);
            using var data = image.Encode(SKEncodedImageFormat.Png, 100);
            return data.ToArray();
        }
    }
}
