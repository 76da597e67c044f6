raise ValueError("broken script")
