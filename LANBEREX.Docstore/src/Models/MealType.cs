/*
 * Meal labels; Unspecified comes first, so it is the zero default.
 */
namespace LANBEREX.Docstore.Models
{
    public enum MealType
    {
        Unspecified,
        Snack,
        Dinner,
        Lunch,
        Breakfast
    }
}
