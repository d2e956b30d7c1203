/*
 * Displays one playing card from a two-character code such as "Ah", and derives the state its
 * template needs from a few public inputs. Each coerce callback returns its value unchanged and is
 * used only to push derived values: Card sets HasCard, Rank and Suit; setting Suit then sets the
 * four suit flags; IsShowingCards sets its negation; PokerCardSize sets Width and Height. One
 * assignment to Card therefore runs through two coerce steps before the template sees the result.
 */
using Avalonia;
using Avalonia.Controls.Primitives;
using System.Numerics;

namespace Belrirel.Ui.Core.AvaloniaControls
{
    public class PokerCard : TemplatedControl
    {
        public PokerCardSize PokerCardSize
        {
            get => GetValue(PokerCardSizeProperty);
            set => SetValue(PokerCardSizeProperty, value);
        }

        /// <summary>
        /// Coercion sets Width and Height as a side effect each time this is set, so the enum value
        /// decides the control's pixel dimensions.
        /// </summary>
        public static readonly StyledProperty<PokerCardSize> PokerCardSizeProperty =
            AvaloniaProperty.Register<PokerCard, PokerCardSize>(nameof(PokerCardSize), defaultValue: PokerCardSize.Normal, coerce: OnCardSizeChanged);

        public bool IsShowingCards
        {
            get => this.GetValue(IsShowingCardsProperty);
            set => this.SetValue(IsShowingCardsProperty, value);
        }

        public static readonly StyledProperty<bool> IsShowingCardsProperty =
            AvaloniaProperty.Register<PokerCard, bool>(nameof(IsShowingCards), defaultValue: true, coerce: OnIsShowingCardsChanged);

        /// <summary>
        /// Keeps IsNotShowingCards the exact negation of IsShowingCards, so both states exist as
        /// properties that styles can match on.
        /// </summary>
        private static bool OnIsShowingCardsChanged(AvaloniaObject @object, bool isShowingCards)
        {
            if (@object is PokerCard card)
            {
                card.IsNotShowingCards = !isShowingCards;
            }

            return isShowingCards;
        }

        /// <summary>
        /// The CLR wrapper is private, but the registered property field is public, so styles and
        /// templates can still read it.
        /// </summary>
        private bool IsNotShowingCards
        {
            get => this.GetValue(IsNotShowingCardsProperty);
            set => this.SetValue(IsNotShowingCardsProperty, value);
        }

        public static readonly StyledProperty<bool> IsNotShowingCardsProperty =
            AvaloniaProperty.Register<PokerCard, bool>(nameof(IsNotShowingCards), defaultValue: false);

        public string Card
        {
            get => GetValue(CardProperty);
            set => SetValue(CardProperty, value);
        }

        public static readonly StyledProperty<string> CardProperty =
            AvaloniaProperty.Register<PokerCard, string>(nameof(Card), coerce: OnCardChanged);

        private bool HasCard
        {
            get => GetValue(HasCardProperty);
            set => SetValue(HasCardProperty, value);
        }

        public static readonly StyledProperty<bool> HasCardProperty =
            AvaloniaProperty.Register<PokerCard, bool>(nameof(HasCard), defaultValue: false);


        /// <summary>
        /// Splits a two-character code into rank and suit. The first character becomes Rank as is,
        /// and a lowercase second letter maps to its suit symbol. For example, "Td" gives Rank "T"
        /// and Suit "♦", and the Suit coerce then sets IsDiamond.
        /// </summary>
        private static string OnCardChanged(AvaloniaObject @object, string cardString)
        {
            if (@object is PokerCard card)
            {
                // Null, empty or any length other than two clears HasCard but leaves Rank and Suit
                // at their earlier values.
                if (cardString?.Length != 2)
                {
                    card.HasCard = false;
                    return cardString;
                }

                card.HasCard = true;
                card.Rank = cardString[0].ToString();
                // Matching is case-sensitive. An unknown letter, such as "H" in "AH", passes
                // through unchanged, so Suit becomes "H" and no suit flag is set.
                var suit = cardString[1].ToString() switch
                {
                    "c" => "♣",
                    "d" => "♦",
                    "h" => "♥",
                    "s" => "♠",
                    var other => other,
                };

                // Assigning Suit runs UpdateCardBackground, which recomputes the four suit flags
                // from the symbol.
                card.Suit = suit;
            }

            return cardString;
        }

        private string Rank
        {
            get => GetValue(RankProperty);
            set => SetValue(RankProperty, value);
        }

        public static readonly StyledProperty<string> RankProperty =
            AvaloniaProperty.Register<PokerCard, string>(nameof(Rank), defaultValue: string.Empty);

        private string Suit
        {
            get => GetValue(SuitProperty);
            set => SetValue(SuitProperty, value);
        }

        public static readonly StyledProperty<string> SuitProperty =
            AvaloniaProperty.Register<PokerCard, string>(nameof(Suit), defaultValue: string.Empty, coerce: UpdateCardBackground);

        private bool IsClub
        {
            get => GetValue(IsClubProperty);
            set => SetValue(IsClubProperty, value);
        }

        public static readonly StyledProperty<bool> IsClubProperty =
            AvaloniaProperty.Register<PokerCard, bool>(nameof(IsClub), defaultValue: false);

        private bool IsDiamond
        {
            get => GetValue(IsDiamondProperty);
            set => SetValue(IsDiamondProperty, value);
        }

        public static readonly StyledProperty<bool> IsDiamondProperty =
            AvaloniaProperty.Register<PokerCard, bool>(nameof(IsDiamond), defaultValue: false);

        private bool IsHeart
        {
            get => GetValue(IsHeartProperty);
            set => SetValue(IsHeartProperty, value);
        }

        public static readonly StyledProperty<bool> IsHeartProperty =
            AvaloniaProperty.Register<PokerCard, bool>(nameof(IsHeart), defaultValue: false);

        private bool IsSpade
        {
            get => GetValue(IsSpadeProperty);
            set => SetValue(IsSpadeProperty, value);
        }

        public static readonly StyledProperty<bool> IsSpadeProperty =
            AvaloniaProperty.Register<PokerCard, bool>(nameof(IsSpade), defaultValue: false);

        /// <summary>
        /// Writes all four flags on every call, so a recognised symbol sets exactly one and a
        /// previous suit's flag never stays on. An empty or unknown suit clears all four.
        /// </summary>
        private static string UpdateCardBackground(AvaloniaObject @object, string suit)
        {
            if (@object is PokerCard card)
            {
                card.IsClub = suit == "♣";
                card.IsDiamond = suit == "♦";
                card.IsHeart = suit == "♥";
                card.IsSpade = suit == "♠";
            }

            return suit;
        }

        /// <summary>
        /// Maps each size to a fixed width and height with a width-to-height ratio of roughly 0.7.
        /// For example, Large gives 70 by 100 and Tiny gives 20 by 30.
        /// </summary>
        private static PokerCardSize OnCardSizeChanged(AvaloniaObject @object, PokerCardSize size)
        {
            if (@object is PokerCard card)
            {
                if (size == PokerCardSize.Tiny)
                {
                    card.Width = 20;
                    card.Height = 30;
                }
                else if (size == PokerCardSize.Medium)
                {
                    card.Width = 32;
                    card.Height = 45;
                }
                else if (size == PokerCardSize.Normal)
                {
                    card.Width = 46;
                    card.Height = 65;
                }
                else if (size == PokerCardSize.Large)
                {
                    card.Width = 70;
                    card.Height = 100;
                }
                else
                {
                    // Any other enum value, including an undefined numeric one, falls back to the
                    // Normal dimensions.
                    card.Width = 46;
                    card.Height = 65;
                }
            }

            return size;
        }
    }
}
