/**
 * How the points of a Query are weighted against the requester ("distance_from_puppet": below 0 the closest, above 0 the farthest).
 */
public enum WeightFilter
{
    none,
    min_distance_from_puppet,
    max_distance_from_puppet
}
