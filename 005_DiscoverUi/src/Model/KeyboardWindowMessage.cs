namespace Discover.Ui.Model
{
    /// <summary>
    /// Payload exchanged with the on-screen keyboard. Each is* flag requests one editing action,
    /// and the index fields are cursor positions in the text box text.
    /// </summary>
    public class KeyboardWindowMessage
    {
        public string AllUserEntry { get; set; } // Text in the text box

        public string LetterEntry { get; set; } // person's last letter 

        public bool isDeleteLastLetter { get; set; } // deletes the last letter

        public bool isDeleteLetters { get; set; }  // delete all user's letters in the text box

        public bool isMoveLeft { get; set; } // move the cursor to the left in the text box

        public bool isMoveRight { get; set; } // move the cursor to the right in the text box

        public bool isKeyboardOpen { get; set; } // Keyboard window is open(true) / close(false)

        public int CurrentIndex { get; set; } // the cursor position in the text box

        public int NextIndex { get; set; } // the next cursor position in the text box

        public int EntryLength { get; set; }  //the number of letters the person entered in the text box

        public int CountOfDeletingLetters { get; set; } // the number of letters the person wants to delete

        public string TextBoxName { get; set; } // the text box name

        public string InputScope { get; set; }
    }
}
