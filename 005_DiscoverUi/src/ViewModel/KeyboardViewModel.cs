/*
 * Backs an on-screen keyboard: key commands edit a local copy of the text in UserEntry and track a
 * caret index. After each edit it publishes a NotificationMessage<KeyboardWindowMessage> carrying
 * the whole text, the key typed and the old and new caret positions, for the target text box to
 * apply. While the view is loaded the class listens for that same message type, and
 * KeyboardMessage copies the caret, length, box name and input scope from each message it
 * receives, then picks the letter or number layout. Visibility properties switch between the
 * letter, number, symbol and digit-row panels. Typing "@" starts email-domain suggestions, which
 * later letters narrow and a click on a suggestion completes.
 */
using Discover.Ui.Model;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Discover.Ui.ViewModel
{
    public class KeyboardViewModel : ViewModelBase
    {
        /// <summary>
        /// Commands bound from the view. The RelayCommand&lt;string&gt; ones (letter, number,
        /// symbol, email suggestion) receive the pressed key's text as their parameter, and the
        /// others take none.
        /// </summary>
        public ICommand ReturnWelcome { get; set; }
        public ICommand OpenABCCommand { get; set; }
        public ICommand ViewLoadedCommand { get; set; }
        public ICommand ViewUnloadedCommand { get; set; }
        public ICommand OpenNumberKeyboardCommand { get; set; }
        public ICommand OpenSymbolsKeyboardCommand { get; set; }
        public ICommand CapitalLetterCommand { get; set; }
        public ICommand LowerCaseLetterCommand { get; set; }
        public ICommand EmailAddressToChooseCommand { get; set; }
        public ICommand OpenDefaultNumberKeyboardCommand { get; set; }
        public ICommand LetterButtonCommand { get; set; }
        public ICommand NumberButtonCommand { get; set; }
        public ICommand SymbolButtonCommand { get; set; }
        public ICommand isMoveLeftCommand { get; set; }
        public ICommand isMoveRightCommand { get; set; }
        public ICommand DeleteLastCommand { get; set; }


        private Visibility defaultKeyboardVisibility;
        /// <summary>
        /// Each visibility property raises PropertyChanged with a literal name, so the string must
        /// match the property name exactly or bound panels will not update.
        /// </summary>
        public Visibility DefaultKeyboardVisibility
        {
            get { return defaultKeyboardVisibility; }
            set
            {
                defaultKeyboardVisibility = value;
                RaisePropertyChanged("DefaultKeyboardVisibility");
            }
        }
        private Visibility numberKeyboardVisibility;
        /// <summary>
        /// Shown only for input scopes other than "Default" (see ShowKeyboard). OpenNumberKeyboard
        /// makes it the sole visible panel.
        /// </summary>
        public Visibility NumberKeyboardVisibility
        {
            get { return numberKeyboardVisibility; }
            set
            {
                numberKeyboardVisibility = value;
                RaisePropertyChanged("NumberKeyboardVisibility");
            }
        }
        private Visibility symbolKeyboardVisibility;
        public Visibility SymbolKeyboardVisibility
        {
            get { return symbolKeyboardVisibility; }
            set
            {
                symbolKeyboardVisibility = value;
                RaisePropertyChanged("SymbolKeyboardVisibility");
            }
        }
        private Visibility fillingEmailAdressVisibility;
        /// <summary>
        /// Visibility of the email-domain suggestion bar. Typing "@" shows it. Deleting the last
        /// "@" hides it, and so does unloading.
        /// </summary>
        public Visibility FillingEmailAdressVisibility
        {
            get { return fillingEmailAdressVisibility; }
            set
            {
                fillingEmailAdressVisibility = value;
                RaisePropertyChanged("FillingEmailAdressVisibility");
            }
        }
        private Visibility makeCapitalButtonVisibility;
        public Visibility MakeCapitalButtonVisibility
        {
            get { return makeCapitalButtonVisibility; }
            set
            {
                makeCapitalButtonVisibility = value;
                RaisePropertyChanged("MakeCapitalButtonVisibility");
            }
        }
        private Visibility keepCapitalLetterButtonVisibility;
        public Visibility KeepCapitalLetterButtonVisibility
        {
            get { return keepCapitalLetterButtonVisibility; }
            set
            {
                keepCapitalLetterButtonVisibility = value;
                RaisePropertyChanged("KeepCapitalLetterButtonVisibility");
            }
        }
        private Visibility visibilityABCKeyboardButton;
        public Visibility VisibilityABCKeyboardButton
        {
            get { return visibilityABCKeyboardButton; }
            set
            {
                visibilityABCKeyboardButton = value;
                RaisePropertyChanged("VisibilityABCKeyboardButton");
            }
        }
        private Visibility numberForABCKeyboardVisibility;
        /// <summary>
        /// Digit row laid over the letter keyboard. OpenDefaultNumberKeyboard and
        /// OpenSymbolsKeyboard keep it and the symbol panel from being visible together.
        /// </summary>
        public Visibility NumberForABCKeyboardVisibility
        {
            get { return numberForABCKeyboardVisibility; }
            set
            {
                numberForABCKeyboardVisibility = value;
                RaisePropertyChanged("NumberForABCKeyboardVisibility");
            }
        }
        /// <summary>
        /// The keyboard's own copy of the text being edited. Every edit sends it whole as
        /// AllUserEntry, so the text box's contents follow this value.
        /// </summary>
        private string userEntry;
        public string UserEntry
        {
            get { return userEntry; }
            set
            {
                userEntry = value;
                RaisePropertyChanged("UserEntry");
            }
        }
        private string emailAddressToChoose;
        /// <summary>
        /// The suggested domain shown on the suggestion button. Clicking it passes this text back
        /// in through EmailAddressToChooseCommand.
        /// </summary>
        public string EmailAddressToChoose
        {
            get { return emailAddressToChoose; }
            set
            {
                emailAddressToChoose = value;
                RaisePropertyChanged("EmailAddressToChoose");
            }
        }
        private KeyboardWindowMessage keyboardWindowMessageForOpeningKeyboard;
        /// <summary>
        /// Supplies the InputScope and TextBoxName that Loaded puts in its opening message, so it
        /// must be set before the view loads when one of the four handled themes is active.
        /// </summary>
        public KeyboardWindowMessage KeyboardWindowMessageForOpeningKeyboard
        {
            get
            {
                return keyboardWindowMessageForOpeningKeyboard;
            }
            set
            {
                keyboardWindowMessageForOpeningKeyboard = value;
                RaisePropertyChanged("KeyboardWindowMessageForOpeningKeyboard");
            }
        }
        public int MyProperty { get; set; }
        /// <summary>
        /// Caret position as an index into UserEntry, from 0 to its length. It is overwritten by
        /// the NextIndex of each received message, and the move, delete and suggestion code also
        /// moves it directly inside message initializers.
        /// </summary>
        public int CurrentIndexOfCaret { get; set; }
        /// <summary>
        /// Entry length as last reported by a received message, not UserEntry.Length. DeleteLast
        /// compares the caret to this value to decide whether it is deleting at the end.
        /// </summary>
        public int CurrentEntryLength { get; set; }
        public bool isMoveLeftClicked { get; set; }
        public bool isMoveRightClicked { get; set; }
        /// <summary>
        /// Turned on when "@" is typed through the symbol keys. It is turned off when no "@"
        /// remains after a delete, or on unload. While it is on, single letters re-run the domain
        /// matching in LetterButtonClicked.
        /// </summary>
        public bool isSuggestEmailOn { get; set; }
        /// <summary>
        /// One-shot flag: set by a suggestion click and cleared by the first thing
        /// LetterButtonClicked does with it.
        /// </summary>
        public bool isSuggestedEmailClicked { get; set; }
        /// <summary>
        /// Chooses the caret outcome when a number replaces an empty or "0" entry, and which branch
        /// DeleteLast takes when the last single character is removed. It starts false in the
        /// constructor.
        /// </summary>
        public bool isEmptyTextboxAsDefault { get; set; }
        public string TextBoxName { get; set; }
        public string InputScope { get; set; }
        public Grid InnerGrid { get; set; }

        private ConfigurationService.iConfigurationService configuration;

        /// <summary>
        /// The text after the first "@" in UserEntry, refreshed by EmailExtension. It starts empty
        /// and keeps its last value once no "@" is left.
        /// </summary>
        private string typedEmailDomain = string.Empty;
        /// <summary>
        /// Needs the configuration service, which Loaded uses to read the theme. The commands are
        /// wired and the panels given their starting visibility before any view binds.
        /// </summary>
        public KeyboardViewModel(ConfigurationService.iConfigurationService configuration)
        {
            this.configuration = configuration;

            ReturnWelcome = new RelayCommand(Return);
            OpenABCCommand = new RelayCommand(OpenABC);
            ViewLoadedCommand = new RelayCommand(Loaded);
            ViewUnloadedCommand = new RelayCommand(Unloaded);
            OpenNumberKeyboardCommand = new RelayCommand(OpenNumberKeyboard);
            OpenSymbolsKeyboardCommand = new RelayCommand(OpenSymbolsKeyboard);
            LetterButtonCommand = new RelayCommand<string>((letter) => LetterButtonClicked(letter));
            SymbolButtonCommand = new RelayCommand<string>((symbol) => SymbolButtonClicked(symbol));
            isMoveLeftCommand = new RelayCommand(isMoveLeft);
            isMoveRightCommand = new RelayCommand(isMoveRight);
            DeleteLastCommand = new RelayCommand(DeleteLast);
            NumberButtonCommand = new RelayCommand<string>((number) => NumberButton(number));
            EmailAddressToChooseCommand = new RelayCommand<string>((email) => EmailAddressToChooseClicked(email));
            OpenDefaultNumberKeyboardCommand = new RelayCommand(OpenDefaultNumberKeyboard);


            // Starting panel state: lower-case key visible, caps-lock key hidden, suggestion bar
            // and digit row hidden.
            MakeCapitalButtonVisibility = Visibility.Visible;
            KeepCapitalLetterButtonVisibility = Visibility.Hidden;
            MakeCapitalButtonVisibility = Visibility.Visible;
            KeepCapitalLetterButtonVisibility = Visibility.Hidden;
            FillingEmailAdressVisibility = Visibility.Hidden;
            VisibilityABCKeyboardButton = Visibility.Visible;
            NumberForABCKeyboardVisibility = Visibility.Hidden;
            // InputScope has not been set yet at this point, so it is null and not "Default", and
            // the number keyboard is shown until a message says otherwise.
            ShowKeyboard(InputScope);
            isEmptyTextboxAsDefault = false;
        }




        /// <summary>
        /// Runs when the view loads. It subscribes to keyboard messages, clears the local text, and
        /// for the four handled themes announces that the keyboard is open with an empty entry and
        /// caret 0.
        /// </summary>
        private void Loaded()
        {
            // From here until Unloaded, KeyboardMessage receives every
            // NotificationMessage<KeyboardWindowMessage> sent on this messenger, whatever sends
            // it.
            MessengerInstance.Register<NotificationMessage<KeyboardWindowMessage>>(this, KeyboardMessage);
            UserEntry = "";



            // The fallback passed to GetValue is SYMMETRY, which has no case here, so that theme,
            // like any other unlisted value, sends no opening message. The four listed cases send
            // identical messages.
            switch (configuration.GetValue<ConfigurationService.themeTypes>(ConfigurationService.SettingNames.THEME, ConfigurationService.themeTypes.SYMMETRY))
            {
                case ConfigurationService.themeTypes.MISATRO:
                {
                    // Every edit field is cleared (empty texts, zero length and indices, no move
                    // or delete flags), so the receiver starts from an empty box. The target box
                    // and scope come from KeyboardWindowMessageForOpeningKeyboard.
                    MessengerInstance.Send(new NotificationMessage<KeyboardWindowMessage>(
                        new KeyboardWindowMessage
                        {
                            AllUserEntry = String.Empty,
                            InputScope = KeyboardWindowMessageForOpeningKeyboard.InputScope,
                            TextBoxName = KeyboardWindowMessageForOpeningKeyboard.TextBoxName,
                            isKeyboardOpen = true,
                            LetterEntry = String.Empty,
                            isMoveLeft = false,
                            isMoveRight = false,
                            isDeleteLastLetter = false,
                            EntryLength = 0,
                            CurrentIndex = 0,
                            NextIndex = 0
                        },
                        "Keyboard Opening"));
                    break;
                }
                case ConfigurationService.themeTypes.LANREBEX:
                {
                    MessengerInstance.Send(new NotificationMessage<KeyboardWindowMessage>(
                        new KeyboardWindowMessage
                        {
                            AllUserEntry = String.Empty,
                            InputScope = KeyboardWindowMessageForOpeningKeyboard.InputScope,
                            TextBoxName = KeyboardWindowMessageForOpeningKeyboard.TextBoxName,
                            isKeyboardOpen = true,
                            LetterEntry = String.Empty,
                            isMoveLeft = false,
                            isMoveRight = false,
                            isDeleteLastLetter = false,
                            EntryLength = 0,
                            CurrentIndex = 0,
                            NextIndex = 0
                        },
                        "Keyboard Opening"));
                    break;
                }
                case ConfigurationService.themeTypes.GALTEZO:
                {
                    MessengerInstance.Send(new NotificationMessage<KeyboardWindowMessage>(
                        new KeyboardWindowMessage
                        {
                            AllUserEntry = String.Empty,
                            InputScope = KeyboardWindowMessageForOpeningKeyboard.InputScope,
                            TextBoxName = KeyboardWindowMessageForOpeningKeyboard.TextBoxName,
                            isKeyboardOpen = true,
                            LetterEntry = String.Empty,
                            isMoveLeft = false,
                            isMoveRight = false,
                            isDeleteLastLetter = false,
                            EntryLength = 0,
                            CurrentIndex = 0,
                            NextIndex = 0
                        },
                        "Keyboard Opening"));
                    break;
                }
                case ConfigurationService.themeTypes.CALROLIO: 
                {
                    MessengerInstance.Send(new NotificationMessage<KeyboardWindowMessage>(
                        new KeyboardWindowMessage
                        {
                            AllUserEntry = String.Empty,
                            InputScope = KeyboardWindowMessageForOpeningKeyboard.InputScope,
                            TextBoxName = KeyboardWindowMessageForOpeningKeyboard.TextBoxName,
                            isKeyboardOpen = true,
                            LetterEntry = String.Empty,
                            isMoveLeft = false,
                            isMoveRight = false,
                            isDeleteLastLetter = false,
                            EntryLength = 0,
                            CurrentIndex = 0,
                            NextIndex = 0
                        },
                        "Keyboard Opening"));
                    break;
                }
            }

        }


        /// <summary>
        /// Unregistering first stops further messages from reaching KeyboardMessage. The suggestion
        /// flags, text and bar are then reset so the next opening starts clean. The caret fields
        /// are left for the next received message to overwrite.
        /// </summary>
        private void Unloaded()
        {
            MessengerInstance.Unregister<NotificationMessage<KeyboardWindowMessage>>(this, KeyboardMessage);
            isSuggestEmailOn = false;
            isSuggestedEmailClicked = false;
            UserEntry = string.Empty;
            FillingEmailAdressVisibility = Visibility.Hidden;
        }

        /// <summary>
        /// Syncs local state with the text box. The new caret is taken from NextIndex, not
        /// CurrentIndex, so after a move or an edit the caret sits where the sender said it should
        /// end up. The layout is then re-chosen from the incoming input scope.
        /// </summary>
        private void KeyboardMessage(NotificationMessage<KeyboardWindowMessage> m)
        {
            CurrentIndexOfCaret = m.Content.NextIndex;
            CurrentEntryLength = m.Content.EntryLength;
            isMoveLeftClicked = m.Content.isMoveLeft;
            isMoveRightClicked = m.Content.isMoveRight;
            TextBoxName = m.Content.TextBoxName;
            InputScope = m.Content.InputScope;
            ShowKeyboard(InputScope);
        }

        /// <summary>
        /// Only the exact string "Default" gives the letter keyboard. Null, empty or any other
        /// scope gives the number keyboard.
        /// </summary>
        private void ShowKeyboard(string InputScope)
        {

            if (InputScope == "Default")
                OpenABC();
            else
                OpenNumberKeyboard();
        }


        /// <summary>
        /// Marks the next letter as a whole suggested domain, then reuses the letter path, which
        /// strips the partially typed domain before inserting the suggestion.
        /// </summary>
        private void EmailAddressToChooseClicked(string email)
        {
            isSuggestedEmailClicked = true;
            LetterButtonClicked(email);
        }

        /// <summary>
        /// Handles digit keys. An entry that is empty or exactly "0" is replaced by the digit
        /// rather than extended, so "0" then "5" gives "5", not "05". Otherwise the digit is
        /// appended at the end whatever the caret position: "12" with caret 2, pressing "3", gives
        /// "123" and NextIndex 3.
        /// </summary>
        private void NumberButton(string number)
        {

            if ((UserEntry == "0" && UserEntry.Length == 1) || (UserEntry == "" && UserEntry.Length == 0))
            {
                UserEntry = number;

                // Only the replacement case varies the caret: with isEmptyTextboxAsDefault the
                // caret advances by one, otherwise NextIndex stays at the current caret.
                if (isEmptyTextboxAsDefault == true)
                {
                    MessengerInstance.Send(new NotificationMessage<KeyboardWindowMessage>(
                 new KeyboardWindowMessage
                 {
                     AllUserEntry = UserEntry,
                     InputScope = InputScope,
                     TextBoxName = TextBoxName,
                     isKeyboardOpen = true,
                     LetterEntry = number,
                     isMoveLeft = false,
                     isMoveRight = false,
                     isDeleteLastLetter = false,
                     EntryLength = UserEntry.Length,
                     CurrentIndex = CurrentIndexOfCaret,
                     NextIndex = CurrentIndexOfCaret + 1
                 },
                  "Number Button Clicked"));
                }
                else
                {
                    MessengerInstance.Send(new NotificationMessage<KeyboardWindowMessage>(
                        new KeyboardWindowMessage
                        {
                            AllUserEntry = UserEntry,
                            InputScope = InputScope,
                            TextBoxName = TextBoxName,
                            isKeyboardOpen = true,
                            LetterEntry = number,
                            isMoveLeft = false,
                            isMoveRight = false,
                            isDeleteLastLetter = false,
                            EntryLength = UserEntry.Length,
                            CurrentIndex = CurrentIndexOfCaret,
                            NextIndex = CurrentIndexOfCaret
                        },
                        "Number Button Clicked"));
                }
            }
            else
            {

                // The append ignores CurrentIndexOfCaret, yet the message still reports NextIndex
                // as caret plus one.
                UserEntry += number;
                MessengerInstance.Send(new NotificationMessage<KeyboardWindowMessage>(
                    new KeyboardWindowMessage
                    {
                        AllUserEntry = UserEntry,
                        InputScope = InputScope,
                        TextBoxName = TextBoxName,
                        isKeyboardOpen = true,
                        LetterEntry = number,
                        isMoveLeft = false,
                        isMoveRight = false,
                        isDeleteLastLetter = false,
                        EntryLength = UserEntry.Length,
                        CurrentIndex = CurrentIndexOfCaret,
                        NextIndex = CurrentIndexOfCaret + 1
                    },
                    "Number Button Clicked"));
            }
        }
        /// <summary>
        /// Backspace. Nothing happens when the last reported length is 0, when the entry is exactly
        /// "0", or when the caret is at 0. A caret at the reported end removes the last character,
        /// and a caret inside the text removes the character just before it.
        /// </summary>
        private void DeleteLast()
        {
            if (CurrentEntryLength > 0 && UserEntry != "0")
            {

                

                if (CurrentIndexOfCaret > 0)
                {
                    // End-of-text delete. The branches below differ only in CurrentIndex and in
                    // the NextIndex used when the entry becomes empty. When text remains and the
                    // caret was at the end, the NextIndex expression also moves the caret field
                    // back by one. Example: "ab", caret 2, length 2 leaves "a"; the final else
                    // branch sends CurrentIndex 2 and sets the caret and NextIndex to 1.
                    if (CurrentIndexOfCaret == CurrentEntryLength)
                    {
                        UserEntry = UserEntry.Substring(0, UserEntry.Length - 1);

                        // Deleting the only character. In this branch and the next, the entry is
                        // now empty, so NextIndex is caret minus one, 1 - 1 = 0, without changing
                        // the caret field. The next received message sets it.
                        if (isEmptyTextboxAsDefault == true && CurrentIndexOfCaret == 1 && CurrentEntryLength == 1)
                        {
                            MessengerInstance.Send(new NotificationMessage<KeyboardWindowMessage>(
                                new KeyboardWindowMessage
                                {
                                    AllUserEntry = UserEntry,
                                    InputScope = InputScope,
                                    TextBoxName = TextBoxName,
                                    isKeyboardOpen = true,
                                    isDeleteLetters = false,
                                    isDeleteLastLetter = true,
                                    EntryLength = UserEntry.Length,
                                    CurrentIndex = CurrentIndexOfCaret - 1,
                                    NextIndex = UserEntry.Length > 0 ? (CurrentIndexOfCaret == CurrentEntryLength ? CurrentIndexOfCaret = CurrentIndexOfCaret - 1 : CurrentIndexOfCaret) : CurrentIndexOfCaret - 1
                                },
                             "Delete Last"));
                        }
                        else
                        {
                            if(isEmptyTextboxAsDefault == false && CurrentIndexOfCaret == 1 && CurrentEntryLength == 1 && InputScope == "Default")
                            {
                                
                                MessengerInstance.Send(new NotificationMessage<KeyboardWindowMessage>(
                                    new KeyboardWindowMessage
                                    {
                                        AllUserEntry = UserEntry,
                                        InputScope = InputScope,
                                        TextBoxName = TextBoxName,
                                        isKeyboardOpen = true,
                                        isDeleteLetters = false,
                                        isDeleteLastLetter = true,
                                        EntryLength = UserEntry.Length,
                                        CurrentIndex = CurrentIndexOfCaret - 1,
                                        NextIndex = UserEntry.Length > 0 ? (CurrentIndexOfCaret == CurrentEntryLength ? CurrentIndexOfCaret = CurrentIndexOfCaret - 1 : CurrentIndexOfCaret) : CurrentIndexOfCaret - 1
                                    },
                                 "Delete Last"));

                            }
                            else if(isEmptyTextboxAsDefault == false && CurrentIndexOfCaret == 1 && CurrentEntryLength == 1)
                            {
                                MessengerInstance.Send(new NotificationMessage<KeyboardWindowMessage>(
                                    new KeyboardWindowMessage
                                    {
                                        AllUserEntry = UserEntry,
                                        InputScope = InputScope,
                                        TextBoxName = TextBoxName,
                                        isKeyboardOpen = true,
                                        isDeleteLetters = false,
                                        isDeleteLastLetter = true,
                                        EntryLength = UserEntry.Length,
                                        CurrentIndex = CurrentIndexOfCaret - 1,
                                        NextIndex = UserEntry.Length > 0 ? (CurrentIndexOfCaret == CurrentEntryLength ? CurrentIndexOfCaret = CurrentIndexOfCaret - 1 : CurrentIndexOfCaret) : CurrentIndexOfCaret
                                    },
                                 "Delete Last"));
                            }
                            else
                            {
                                MessengerInstance.Send(new NotificationMessage<KeyboardWindowMessage>(
                                    new KeyboardWindowMessage
                                    {
                                        AllUserEntry = UserEntry,
                                        InputScope = InputScope,
                                        TextBoxName = TextBoxName,
                                        isKeyboardOpen = true,
                                        isDeleteLetters = false,
                                        isDeleteLastLetter = true,
                                        EntryLength = UserEntry.Length,
                                        CurrentIndex = CurrentIndexOfCaret,
                                        NextIndex = UserEntry.Length > 0 ? (CurrentIndexOfCaret == CurrentEntryLength ? CurrentIndexOfCaret = CurrentIndexOfCaret - 1 : CurrentIndexOfCaret) : CurrentIndexOfCaret
                                    },
                                 "Delete Last"));
                            }

                        }

                    }
                    else
                    {
                        // Mid-text delete removes the character left of the caret and moves the
                        // caret back one. Example: "abc", caret 1 gives "bc", with CurrentIndex 1
                        // and NextIndex 0.
                        UserEntry = UserEntry.Remove(CurrentIndexOfCaret - 1, 1);
                        MessengerInstance.Send(new NotificationMessage<KeyboardWindowMessage>(
                            new KeyboardWindowMessage
                            {
                                AllUserEntry = UserEntry,
                                InputScope = InputScope,
                                TextBoxName = TextBoxName,
                                isKeyboardOpen = true,
                                isDeleteLetters = false,
                                isDeleteLastLetter = true,
                                EntryLength = UserEntry.Length,
                                CurrentIndex = CurrentIndexOfCaret,
                                NextIndex = CurrentIndexOfCaret = CurrentIndexOfCaret - 1
                            },
                         "Delete Last"));
                    }
                    // Once no "@" is left the suggestion bar is hidden and matching stops.
                    // EmailExtension then refreshes the domain only if an "@" is still present.
                    if (!UserEntry.Contains("@"))
                    {
                        FillingEmailAdressVisibility = Visibility.Hidden;
                        isSuggestEmailOn = false;
                    }

                    EmailExtension();
                }
            }
        }

        /// <summary>
        /// Moves the caret one place right, stopping at UserEntry.Length. The increment happens
        /// inside the NextIndex expression, so the field and the message agree. Example: "abc",
        /// caret 3 stays 3; caret 1 becomes 2.
        /// </summary>
        private void isMoveRight()
        {
            MessengerInstance.Send(new NotificationMessage<KeyboardWindowMessage>(new KeyboardWindowMessage
            {
                AllUserEntry = UserEntry,
                InputScope = InputScope,
                TextBoxName = TextBoxName,
                isKeyboardOpen = true,
                isDeleteLetters = false,
                isMoveRight = true,
                EntryLength = UserEntry.Length,
                CurrentIndex = CurrentIndexOfCaret,
                NextIndex = CurrentIndexOfCaret >= UserEntry.Length ? CurrentIndexOfCaret : CurrentIndexOfCaret = CurrentIndexOfCaret + 1
            }, "Move Right"));
        }

        /// <summary>
        /// Moves the caret one place left, stopping at 0. With an empty entry the caret is not
        /// moved either.
        /// </summary>
        private void isMoveLeft()
        {
            MessengerInstance.Send(new NotificationMessage<KeyboardWindowMessage>(new KeyboardWindowMessage
            {
                AllUserEntry = UserEntry,
                InputScope = InputScope,
                TextBoxName = TextBoxName,
                isKeyboardOpen = true,
                isDeleteLetters = false,
                isMoveLeft = true,
                EntryLength = UserEntry.Length,
                CurrentIndex = CurrentIndexOfCaret,
                NextIndex = CurrentIndexOfCaret == 0 || UserEntry.Length == 0 ? CurrentIndexOfCaret : CurrentIndexOfCaret = CurrentIndexOfCaret - 1
            }, "Move Left"));
        }

        /// <summary>
        /// Inserts the symbol at the caret. A caret equal to the length, or a negative one, appends
        /// instead. Example: "ab" with caret 1 and "#" gives "a#b". The message reports NextIndex
        /// as caret plus one, but the caret field itself waits for the next received message.
        /// </summary>
        private void SymbolButtonClicked(string symbol)
        {
            if ((CurrentIndexOfCaret >= 0) && (CurrentIndexOfCaret != UserEntry.Length))
            {
                UserEntry = UserEntry.Insert(CurrentIndexOfCaret, symbol);
            }
            else
            {
                UserEntry += symbol;
            }
            MessengerInstance.Send(new NotificationMessage<KeyboardWindowMessage>(
                    new KeyboardWindowMessage
                    {
                        AllUserEntry = UserEntry,
                        InputScope = InputScope,
                        TextBoxName = TextBoxName,
                        isKeyboardOpen = true,
                        isDeleteLetters = false,
                        LetterEntry = symbol,
                        isMoveLeft = false,
                        isMoveRight = false,
                        isDeleteLastLetter = false,
                        EntryLength = UserEntry.Length,
                        CurrentIndex = CurrentIndexOfCaret,
                        NextIndex = CurrentIndexOfCaret + 1
                    },
                    "Symboĺ Button Clicked"));
            // "@" opens the suggestion bar, puts the gmail entry's description up as the first
            // suggestion, and turns on matching for the letters that follow.
            if (symbol == "@")
            {
                FillingEmailAdressVisibility = Visibility.Visible;
                EmailAddressToChoose = EmailAddressTypes.gmail.GetEnumDescription();
                isSuggestEmailOn = true;
            }
        }

        /// <summary>
        /// Inserts a letter, or a whole suggested domain after a suggestion click, at the caret,
        /// then narrows the domain suggestion and publishes the change. For a suggestion, a first
        /// message tells the box how many typed domain characters to delete before a second message
        /// inserts the suggestion.
        /// </summary>
        private void LetterButtonClicked(string letter)
        {
            // Runs before the new letter is added, so typedEmailDomain holds the domain text as
            // it stood before this key. The matching loop below uses the value refreshed after the
            // key is added.
            EmailExtension();

            if (isSuggestedEmailClicked == true)
            {
                isSuggestedEmailClicked = false;
                

                letter = EmailAddressToChoose;
                // Strips the partial domain typed after "@" so the full suggestion can take its
                // place. EmailExtension refreshed typedEmailDomain at the top of this method,
                // and that text runs to the end of the entry: for "ann@gm" with partial "gm",
                // Remove(4, 2) leaves "ann@" and the caret moves to the end.
                UserEntry = UserEntry.Remove(UserEntry.Length - typedEmailDomain.Length, typedEmailDomain.Length);
                // isDeleteLetters with CountOfDeletingLetters tells the receiver to drop that many
                // characters. The caret is set to the end of the shortened text, so the insert
                // below takes the append branch.
                MessengerInstance.Send(new NotificationMessage<KeyboardWindowMessage>(
                    new KeyboardWindowMessage
                    {
                        AllUserEntry = UserEntry,
                        InputScope = InputScope,
                        TextBoxName = TextBoxName,
                        isKeyboardOpen = true,
                        isDeleteLetters = true,
                        EntryLength = UserEntry.Length,
                        CurrentIndex = UserEntry.Length,
                        CountOfDeletingLetters = typedEmailDomain.Length,
                        NextIndex = CurrentIndexOfCaret = UserEntry.Length
                    },
                    "Suggested Email Clicked"));
            }
            // Same insertion rule as SymbolButtonClicked: insert at the caret unless it is at the
            // end or negative, in which case append.
            if ((CurrentIndexOfCaret >= 0) && (CurrentIndexOfCaret != UserEntry.Length))
            {
                UserEntry = UserEntry.Insert(CurrentIndexOfCaret, letter);
            }
            else
            {
                UserEntry += letter;
            }
            // Recomputes typedEmailDomain from the text that now includes the new letter, so the
            // matching below sees the latest domain.
            EmailExtension();
            // Matching runs only for single-character keys. A suggestion insert is longer than one
            // character, so accepting a suggestion does not re-trigger matching.
            if (isSuggestEmailOn == true && letter.Length == 1)
            {
                // Every enum value whose description starts with the typed domain overwrites the
                // suggestion, so the last matching value in enum order wins. An empty domain
                // matches every value, and if none match, the previous suggestion is left in
                // place.
                foreach (EmailAddressTypes item in Enum.GetValues(typeof(EmailAddressTypes)))
                {
                    if (item.GetEnumDescription().Length >= typedEmailDomain.Length && item.GetEnumDescription().Substring(0, typedEmailDomain.Length) == typedEmailDomain)
                    {
                        EmailAddressToChoose = item.GetEnumDescription();


                    }
                }


            }
            // NextIndex advances by the inserted text's length, so after a suggestion the caret
            // lands past the whole domain rather than one character in.
            MessengerInstance.Send(new NotificationMessage<KeyboardWindowMessage>(
                new KeyboardWindowMessage
                {
                    AllUserEntry = UserEntry,
                    InputScope = InputScope,
                    TextBoxName = TextBoxName,
                    isKeyboardOpen = true,
                    isDeleteLetters = false,
                    LetterEntry = letter,
                    isMoveLeft = false,
                    isMoveRight = false,
                    isDeleteLastLetter = false,
                    EntryLength = UserEntry.Length,
                    CurrentIndex = CurrentIndexOfCaret,
                    NextIndex = CurrentIndexOfCaret + letter.Length
                },
                "KeyboardWindowMessageLetterButton"));

        }
        /// <summary>
        /// Takes everything after the first "@" as the partial domain. Without an "@",
        /// typedEmailDomain keeps whatever it held before.
        /// </summary>
        private void EmailExtension()
        {
            if (UserEntry.Contains("@"))
            {
                // Example: "ann@gm" has its first "@" at index 3, so the domain is Substring(4),
                // which is "gm". For "a@b@c" it is "b@c".
                var atIndex = UserEntry.IndexOf("@");
                typedEmailDomain = UserEntry.Substring(atIndex + 1);
            }
        }

        /// <summary>
        /// Toggle. Showing the symbol panel hides the digit row, so the two never open together
        /// from here. Hiding it does not bring the digit row back.
        /// </summary>
        private void OpenSymbolsKeyboard()
        {
            if (SymbolKeyboardVisibility == Visibility.Visible)
            {
                SymbolKeyboardVisibility = Visibility.Hidden;
            }
            else
            {
                NumberForABCKeyboardVisibility = Visibility.Hidden;
                SymbolKeyboardVisibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Makes the number keyboard the only visible panel, hiding the letter keyboard and both
        /// overlays.
        /// </summary>
        public void OpenNumberKeyboard()
        {
            DefaultKeyboardVisibility = Visibility.Hidden;
            NumberKeyboardVisibility = Visibility.Visible;
            SymbolKeyboardVisibility = Visibility.Hidden;
            NumberForABCKeyboardVisibility = Visibility.Hidden;
        }

        /// <summary>
        /// Shows the letter keyboard and keeps whichever overlay was already open. If the digit row
        /// was visible it stays and symbols are hidden, so the symbol check then falls to its else
        /// branch. If only symbols were visible, the first check hides the digit row and the second
        /// keeps symbols. If both were visible, the digit row wins.
        /// </summary>
        public void OpenABC()
        {
            DefaultKeyboardVisibility = Visibility.Visible;
            NumberKeyboardVisibility = Visibility.Hidden;
            if (NumberForABCKeyboardVisibility == Visibility.Visible)
            {
                NumberForABCKeyboardVisibility = Visibility.Visible;
                SymbolKeyboardVisibility = Visibility.Hidden;
            }
            else
            {
                NumberForABCKeyboardVisibility = Visibility.Hidden;
            }
            if (SymbolKeyboardVisibility == Visibility.Visible)
            {
                SymbolKeyboardVisibility = Visibility.Visible;
                NumberForABCKeyboardVisibility = Visibility.Hidden;
            }
            else
            {
                SymbolKeyboardVisibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Toggles the digit row over the letter keyboard. Opening it hides the symbol panel,
        /// mirroring OpenSymbolsKeyboard.
        /// </summary>
        public void OpenDefaultNumberKeyboard()
        {
            if (NumberForABCKeyboardVisibility == Visibility.Visible)
            {
                NumberForABCKeyboardVisibility = Visibility.Hidden;
            }
            else
            {
                NumberForABCKeyboardVisibility = Visibility.Visible;
                SymbolKeyboardVisibility = Visibility.Hidden;
            }
        }
        /// <summary>
        /// Tells the receiver the keyboard is closed (isKeyboardOpen false) with every field
        /// cleared. It does not reset local state; Unloaded does that when the view goes away.
        /// </summary>
        private void Return()
        {
            MessengerInstance.Send(new NotificationMessage<KeyboardWindowMessage>(
                new KeyboardWindowMessage
                {
                    AllUserEntry = string.Empty,
                    LetterEntry = string.Empty,
                    isDeleteLastLetter = false,
                    isDeleteLetters = false,
                    isMoveLeft = false,
                    isMoveRight = false,
                    isKeyboardOpen = false,
                    CurrentIndex = 0,
                    NextIndex = 0,
                    CountOfDeletingLetters = 0,
                    EntryLength = 0,
                    InputScope = string.Empty,
                    TextBoxName = string.Empty
                },
                "KeyboardWindowMessageReturn"));

        }

    }
}
