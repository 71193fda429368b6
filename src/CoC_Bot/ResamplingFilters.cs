/*
 * Names thirteen resampling filter choices with fixed values 0 to 12, so an int casts back to a
 * filter.
 */
namespace CoC_Bot
{
    public enum ResamplingFilters
    {
        Box = 0,
        Triangle = 1,
        Hermite = 2,
        Bell = 3,
        CubicBSpline = 4,
        Lanczos3 = 5,
        Mitchell = 6,
        Cosine = 7,
        CatmullRom = 8,
        Quadratic = 9,
        QuadraticBSpline = 10,
        CubicConvolution = 11,
        Lanczos8 = 12
    }
}
