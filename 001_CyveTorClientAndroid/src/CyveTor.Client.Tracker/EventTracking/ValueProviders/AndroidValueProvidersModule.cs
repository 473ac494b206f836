using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Autofac;
using Oblatix.CyveTor.Shared;
using Oblatix.CyveTor.Shared.Logging;
using Oblatix.CyveTor.Shared.Screenshots;
using Oblatix.CyveTor.Shared.Screenshots.Image;
using Oblatix.CyveTor.Shared.Screenshots.SkiaSharp;
using CyveTor.Client.Tracker.EventTracking.ValueProviders;
using System;
using System.IO;
using System.Threading.Tasks;

namespace CyveTor.Client.Tracker.EventTracking.ValueProviders
{
    public class AndroidValueProvidersModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<AndroidIconProvider>().SingleInstance();
            builder.RegisterType<DocumentGroupValueProvider>().SingleInstance();
            builder.RegisterType<ApplicationGroupValueProviderImpl>().As<ApplicationGroupValueProvider>().SingleInstance();
            builder.RegisterType<AndroidApplicationInfoProvider>().SingleInstance();
        }
    }

    public static class IconHelper
    {
        public static byte[] IconToByteArray(this Drawable drawable, int width, int height)
        {
            using (var bitmap = GetBitmapFromDrawable(drawable))
            {
                using (var stream = new MemoryStream())
                {
                    bitmap.Compress(Bitmap.CompressFormat.Png, 90, stream);
                    return BitmapScalingHelper.ResizeBitmap(stream.ToArray(), ImageFormatAndQuality.Create(ImageFormat.Png, 90), null, ImageSize.Create(width, height)).Data;
                }

            }
        }
        
        private static Bitmap GetBitmapFromDrawable(Drawable drawable)
        {
            if (drawable == null)
                throw new ArgumentNullException(nameof(drawable));

            if (drawable is BitmapDrawable)
                return ((BitmapDrawable)drawable).Bitmap;

            var bitmap = Bitmap.CreateBitmap(drawable.IntrinsicWidth, drawable.IntrinsicHeight,
                Bitmap.Config.Argb8888);

            using (var canvas = new Canvas(bitmap))
            {
                drawable.SetBounds(0, 0, canvas.Width, canvas.Height);
                drawable.Draw(canvas);
            }

            return bitmap;
        }
    }

    public class AndroidIconProvider
    {
        private static readonly TimeSpan SingleIconTimeout = TimeSpan.FromSeconds(0.4D);
        private readonly PackageManager _packageManager;
        private readonly LruCache<string, Tuple<byte[], byte[]>> _lookup = new LruCache<string, Tuple<byte[], byte[]>>(22);

        public AndroidIconProvider(PackageManager packageManager)
        {
            _packageManager = packageManager;
        }

        private byte[] GetTabletIconAsByteArray(Drawable drawable)
        {
            if (IsNotTimeoutedTask(() => drawable.IconToByteArray(18, 18), out var result))
                return result;

            return null;
        }

        private byte[] GetPhoneIconAsByteArray(Drawable drawable)
        {
            if (IsNotTimeoutedTask(() => drawable.IconToByteArray(14, 14), out var result))
                return result;

            return null;
        }

        public Tuple<byte[], byte[]> GetIcons(string packageName)
        {
            if (!_lookup.TryGetValue(packageName, out var value))
            {
                value = GetIconsHard(packageName);
                _lookup[packageName] = value;
            }

            return value;
        }

        private Tuple<byte[], byte[]> GetIconsHard(string packageName)
        {
            try
            {
                var d = GetAndroidIconDrawable(packageName);
                return new Tuple<byte[], byte[]>(GetPhoneIconAsByteArray(d), GetTabletIconAsByteArray(d));
            }
            catch (Exception ex)
            {
                ApplicationLog.WriteError(ex);
                ApplicationLog.WriteError("Can not get icon for package " + packageName);
                return null;
            }
        }

        private Drawable GetAndroidIconDrawable(string name)
        {
            var applicationInfo = _packageManager.GetApplicationInfo(name, 0);

            if (applicationInfo == null)
                return null;

            try
            {
                return Build.VERSION.SdkInt <= BuildVersionCodes.M ?
                    _packageManager.GetResourcesForApplication(applicationInfo).GetDrawableForDensity(applicationInfo.Icon, 240) :
                    _packageManager.GetResourcesForApplication(applicationInfo).GetDrawableForDensity(applicationInfo.Icon, 240, null);
            }
            catch (global::Android.Content.Res.Resources.NotFoundException)
            {
                return applicationInfo.LoadIcon(_packageManager);
            }
        }

        private static bool IsNotTimeoutedTask(Func<byte[]> getIcon, out byte[] result)
        {
            var invocationResult = default(byte[]);

            void Invoke()
            {
                try
                {
                    invocationResult = getIcon();
                }
                catch (Exception exc)
                {
                    ApplicationLog.WriteError(exc);
                }
            }

            if (Task.Run(Invoke).Wait(SingleIconTimeout))
            {
                result = invocationResult;
                return true;
            }

            result = null;
            return false;
        }
    }
}
