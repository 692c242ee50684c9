/// <summary>
/// Holds eight fixed orderings of the Side values, one for each side a requester can be found at
/// relative to a target. Each array lists all eight Side values exactly once. It starts with the
/// side it is named after, continues with the sides next to it, and ends with the opposite side:
/// bottom ends with top, and bottom-left ends with top-right. The arrays are static and shared by
/// every reader, so any change to an element's position changes the priority for every caller that
/// walks them in order.
/// </summary>
public static class EvaluationSideOrder
{
    //Buildings sides down, bottom to left and bottom to right should have higher priority than the others
    //Building sides to left and right should have higher priority than the top. Ususally the gateway of the building
    //has a higher chasce of being in the down, left or right sides
    public static readonly Side[] bottomSideOrder = {
                                         Side.bottom_side,Side.bottom_left_side,Side.bottom_right_side
                                        ,Side.left_side  ,Side.right_side
                                        ,Side.top_left_side,Side.top_right_side
	                                    ,Side.top_side};

    public static readonly Side[] leftSideOrder = {
                                         Side.left_side,Side.bottom_left_side,Side.top_left_side
                                        ,Side.top_side  ,Side.bottom_side
                                        ,Side.top_right_side,Side.bottom_right_side
	                                    ,Side.right_side};

    public static readonly Side[] rightSideOrder = {
                                         Side.right_side,Side.bottom_right_side,Side.top_right_side
                                        ,Side.top_side  ,Side.bottom_side
                                        ,Side.top_left_side,Side.bottom_left_side
	                                    ,Side.left_side};

    public static readonly Side[] topSideOrder = {
                                         Side.top_side,Side.top_left_side,Side.top_right_side
                                        , Side.left_side  ,Side.right_side
                                        , Side.bottom_left_side,Side.bottom_right_side
	                                    , Side.bottom_side};

    public static readonly Side[] bottomLeftOrder = {
                                         Side.bottom_left_side,Side.bottom_side,Side.left_side
                                        ,Side.top_left_side,Side.bottom_right_side
	                                    ,Side.top_side, Side.right_side
                                        , Side.top_right_side};

    public static readonly Side[] bottomRightOrder = {
                                         Side.bottom_right_side,Side.right_side,Side.bottom_side
                                        ,Side.bottom_left_side,Side.top_right_side
	                                    ,Side.left_side, Side.top_side
                                        , Side.top_left_side};

    public static readonly Side[] topRightOrder = {
                                         Side.top_right_side,Side.right_side,Side.top_side
                                        , Side.top_left_side, Side.bottom_right_side
	                                    ,Side.left_side, Side.bottom_side
                                        ,Side.bottom_left_side};

    public static readonly Side[] topLeftOrder = {
                                         Side.top_left_side,Side.left_side,Side.top_side
                                        ,Side.top_right_side,Side.bottom_left_side
	                                    ,Side.right_side,Side.bottom_side
                                        ,Side.bottom_right_side};
}
