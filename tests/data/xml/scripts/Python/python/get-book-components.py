ParameterFilesList.Add(ParameterDocument + ".part")
