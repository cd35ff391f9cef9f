-- Stand-in for a hosted client database (MariaDB): the users and base_parameters tables Insider reads and writes.
CREATE TABLE users (
	id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
	name VARCHAR(100) NULL,
	login VARCHAR(45) NOT NULL,
	email VARCHAR(100) NULL,
	admin TINYINT(1) NOT NULL DEFAULT 0,
	deactivated TINYINT(1) NOT NULL DEFAULT 0
);

-- The row named BaseGuid holds the database's GUID.
CREATE TABLE base_parameters (
	name VARCHAR(80) NOT NULL PRIMARY KEY,
	str_value TEXT NULL
);
